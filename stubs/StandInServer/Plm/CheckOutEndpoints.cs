// Stand-in for the PLM server's web API: the CheckOut area (creating, connecting to and cancelling checkouts).
using Microsoft.AspNetCore.Mvc;
using Welletec.Vertical.Loodsman;

namespace StandInServer.Plm;

public static class CheckOutEndpoints
{
    public static void Map(RouteGroupBuilder api)
    {
        // Checks the object out into a new checkout (empty names: an empty checkout) and answers the checkout's
        // name, which is its id as text.
        api.MapPost("/check-out", (PlmStore store, HttpContext context, string typeName, string product, string version, int? mode) =>
        {
            lock (store.Sync)
            {
                VersionRecord target = null;
                if (!string.IsNullOrEmpty(typeName) || !string.IsNullOrEmpty(product))
                {
                    target = store.FindVersion(typeName, product, version);
                    if (target.LockId != 0)
                    {
                        throw PlmStore.BadRequest($"Объект '{target.Product}' уже взят в выборку {target.LockId}");
                    }
                }

                int id = store.NextId();
                string user = PlmServer.UserName(context);
                var checkout = new CheckoutRecord { Id = id, Name = id.ToString(), DbName = store.DatabaseName, Created = DateTime.Now };
                checkout.Users.Add(user);
                if (target != null)
                {
                    target.LockId = id;
                    checkout.VersionIds.Add(target.Id);
                    checkout.Description = target.Product;
                }

                store.Checkouts.Add(checkout);
                return Results.Json(checkout.Name);
            }
        });

        api.MapPost("/connect-to-check-out", (PlmStore store, HttpContext context, string checkOutName, string dbName) =>
        {
            lock (store.Sync)
            {
                CheckoutRecord checkout = store.CheckoutByName(checkOutName, dbName);
                string user = PlmServer.UserName(context);
                if (!checkout.Users.Contains(user))
                {
                    checkout.Users.Add(user);
                }

                return Results.Ok();
            }
        });

        // Cancels the checkout: it is removed and its objects are unlocked.
        api.MapPost("/cancel-check-out-2", (PlmStore store, [FromBody] CheckOutInDbInputDto body) =>
        {
            lock (store.Sync)
            {
                CheckoutRecord checkout = store.CheckoutByName(body.CheckOutName, body.DbName);
                foreach (VersionRecord version in store.Versions.Where(item => item.LockId == checkout.Id))
                {
                    version.LockId = 0;
                }

                store.Checkouts.Remove(checkout);
                return Results.Ok();
            }
        });
    }
}
