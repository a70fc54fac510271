using System.Net.Http.Json;
using System.Text.Json;
using Welletec.Vertical.Core;
using Xunit;

namespace Welletec.Vertical.Tests;

/// <summary>
/// A stand-in and the server on it, with the technical model stored by the administrator's RestoreModel action.
/// </summary>
public sealed class ModelServer : IAsyncLifetime
{
    public static readonly Guid RestoreModelId = Guid.Parse("3F8A6B1E-4C7E-4D52-9F04-5ED0E3C315A7");

    public static readonly Guid ImportModelId = Guid.Parse("5324be54-42d4-4e19-b6b4-6967a0f57c15");

    public StandIn StandIn { get; } = new();

    public Server Server { get; private set; }

    public async Task InitializeAsync()
    {
        await StandIn.InitializeAsync();
        Server = new Server(StandIn);
        Assert.Equal(TechProcessState.Succeed, await RunAction(await Server.ClientFor("admin"), RestoreModelId));
    }

    public async Task DisposeAsync()
    {
        Server.Dispose();
        await StandIn.DisposeAsync();
    }

    /// <summary>
    /// Starts an administration action and reads its state until it ends; returns its last state.
    /// </summary>
    public static async Task<TechProcessState> RunAction(HttpClient admin, Guid actionId)
    {
        (await admin.PostAsJsonAsync("/api/administration/start-action", new { actionId })).EnsureSuccessStatusCode();
        for (int i = 0; i < 600; i++)
        {
            JsonElement state = await (await admin.PostAsJsonAsync("/api/administration/get-action-state", new { actionId })).Content.ReadFromJsonAsync<JsonElement>();
            var value = (TechProcessState)state.GetProperty("state").GetInt32();
            if (value is not (TechProcessState.None or TechProcessState.InProgress))
            {
                return value;
            }

            await Task.Delay(100);
        }

        return TechProcessState.InProgress;
    }
}

[CollectionDefinition(nameof(ModelServer))]
public class ModelServerCollection : ICollectionFixture<ModelServer>
{
}
