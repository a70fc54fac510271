// Stand-in for the PLM server's web API: the CheckOut area (creating, listing, reading, renaming, connecting to, adding to,
// checking in and cancelling checkouts).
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

                // The session (the client's cookies) works in the checkout from now on.
                context.Response.Cookies.Append(PlmServer.CheckoutCookie, checkout.Id.ToString());
                return Results.Ok();
            }
        });

        // The checkouts the caller is connected to.
        api.MapGet("/get-check-outs", (PlmStore store, HttpContext context) =>
        {
            lock (store.Sync)
            {
                string user = PlmServer.UserName(context);
                return Results.Ok(store.Checkouts.Where(item => item.Users.Contains(user, StringComparer.OrdinalIgnoreCase)).Select(Info).ToList());
            }
        });

        // The checkout named; 404 when there is none.
        api.MapGet("/get-check-out-info", (PlmStore store, string checkOutName, string dbName) =>
        {
            lock (store.Sync)
            {
                return Results.Ok(Info(store.CheckoutByName(checkOutName, dbName)));
            }
        });

        api.MapPost("/rename-check-out", (PlmStore store, string checkOutName, string description) =>
        {
            lock (store.Sync)
            {
                store.CheckoutByName(checkOutName, string.Empty).Description = description;
                return Results.Ok();
            }
        });

        // Checks the object out into the checkout named.
        api.MapPost("/add-to-check-out", (PlmStore store, string checkOutName, string typeName, string product, string version) =>
        {
            lock (store.Sync)
            {
                CheckoutRecord checkout = store.CheckoutByName(checkOutName, string.Empty);
                VersionRecord target = store.FindVersion(typeName, product, version);
                if (target.LockId != 0 && target.LockId != checkout.Id)
                {
                    throw PlmStore.BadRequest($"Объект '{target.Product}' уже взят в выборку {target.LockId}");
                }

                target.LockId = checkout.Id;
                if (!checkout.VersionIds.Contains(target.Id))
                {
                    checkout.VersionIds.Add(target.Id);
                }

                return Results.Ok();
            }
        });

        // Checks the checkout in: the values its objects got in it become theirs, and it ends as a cancel does.
        api.MapPost("/check-in", (PlmStore store, [FromBody] CheckOutInDbInputDto body) => End(store, body, true));

        // Cancels the checkout: it is removed, its objects are unlocked and the values they got in it dropped.
        api.MapPost("/cancel-check-out-2", (PlmStore store, [FromBody] CheckOutInDbInputDto body) => End(store, body, false));
    }

    /// <summary>
    /// The checkout as the client reads it; its object is the first version taken into it.
    /// </summary>
    private static CheckOutInfoOutputDto Info(CheckoutRecord checkout) => new()
    {
        Name = checkout.Name,
        Description = checkout.Description ?? string.Empty,
        Date = checkout.Created,
        ObjectId = checkout.VersionIds.FirstOrDefault()
    };

    private static IResult End(PlmStore store, CheckOutInDbInputDto body, bool apply)
    {
        lock (store.Sync)
        {
            CheckoutRecord checkout = store.CheckoutByName(body.CheckOutName, body.DbName);
            foreach (VersionRecord version in store.Versions.Where(item => item.LockId == checkout.Id))
            {
                if (apply && version.CheckoutAttributes != null)
                {
                    version.Attributes = version.CheckoutAttributes;
                }

                version.CheckoutAttributes = null;
                version.LockId = 0;
            }

            store.Checkouts.Remove(checkout);
            return Results.Ok();
        }
    }
}
