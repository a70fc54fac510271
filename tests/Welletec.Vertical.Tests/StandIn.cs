using System.Net.Http.Json;
using Microsoft.AspNetCore.Builder;
using StandInServer;
using Welletec.Vertical.Loodsman;
using Xunit;

// The servers share the process's environment (WELLETEC_CAS_URL) and the report builder's temporary folder, which each
// server clears at its start: the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welletec.Vertical.Tests;

/// <summary>
/// The stand-in servers, started once in-process on a free loopback port for the tests that need them.
/// </summary>
public sealed class StandIn : IAsyncLifetime
{
    public WebApplication App { get; private set; }

    public string Address { get; private set; }

    public async Task InitializeAsync()
    {
        App = StandInHost.Build([], "http://127.0.0.1:0");
        await App.StartAsync();
        Address = StandInHost.Address(App);
    }

    public Task DisposeAsync() => App.DisposeAsync().AsTask();

    public async Task<string> SignIn(string user)
    {
        using var client = new HttpClient { BaseAddress = new Uri(Address) };
        var response = await client.PostAsJsonAsync("/api/common/sign-in", new { userName = user, password = user });
        response.EnsureSuccessStatusCode();
        return (await response.Content.ReadFromJsonAsync<Dictionary<string, string>>())["accessToken"];
    }

    /// <summary>
    /// A PLM client for the user, built as the server builds it: the stand-in's address and the caller's token.
    /// </summary>
    public async Task<LoodsmanClient> Plm(string user)
    {
        var client = new HttpClient { BaseAddress = new Uri(Address + "/") };
        client.DefaultRequestHeaders.TryAddWithoutValidation("authorization", "Bearer " + await SignIn(user));
        return new LoodsmanClient(client);
    }
}

[CollectionDefinition(nameof(StandIn))]
public class StandInCollection : ICollectionFixture<StandIn>
{
}
