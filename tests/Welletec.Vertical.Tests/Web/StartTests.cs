/*
 * Tests server start-up and token handling against the StandIn class fixture, which holds no
 * stored model. Each test builds its own Server and disposes it at the end, so settings such as
 * the server name passed as a second argument apply to that test only. The tests show the
 * description comes from settings, and that a request without a token gets 401. A kit naming
 * another server gets 403, while an accepted token gets past authorization and fails only on the
 * missing model.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace Welletec.Vertical.Tests.Web;

/// <summary>
/// The server description and the token checks: the server started with its settings against a stand-in that holds no model yet.
/// </summary>
public class StartTests(StandIn standIn) : IClassFixture<StandIn>
{
    [Fact]
    public async Task DescriptionComesFromTheSettings()
    {
        using var server = new Server(standIn);

        // The description is read with GET and an anonymous client, so it needs no token.
        JsonElement description = await server.CreateClient().GetFromJsonAsync<JsonElement>("/api/description");

        Assert.Equal("vertical-server", description.GetProperty("identifier").GetString());
        // The common server address reported is the StandIn's own address, showing the server was
        // configured from it.
        Assert.Equal(standIn.Address, description.GetProperty("commonServerAddress").GetString());
        Assert.Equal("2199e8d6-5567-48e8-ac22-a70830571240", description.GetProperty("productId").GetString());
    }

    [Fact]
    public async Task TokenIsAcceptedAndItsKitResolved()
    {
        using var server = new Server(standIn);
        // ClientFor gives a client that carries a token for the named user.
        HttpClient client = await server.ClientFor("ivanov");

        HttpResponseMessage response = await client.PostAsJsonAsync("/api/client/session/get-use-groups-changing-variants", new { });

        // Past the token and the kit, the request reaches the model, which no one has stored yet.
        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        // The failure is reported as a problem-details JSON body whose detail mentions the missing
        // model, which tells it apart from a token or kit refusal.
        Assert.Equal("application/problem+json", response.Content.Headers.ContentType.MediaType);
        Assert.Contains("model", (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("detail").GetString());
    }

    [Fact]
    public async Task RequestWithoutTokenIsRefused()
    {
        using var server = new Server(standIn);

        // The same route as the accepted-token test, so the only difference is the missing token.
        HttpResponseMessage response = await server.CreateClient().PostAsJsonAsync("/api/client/session/get-use-groups-changing-variants", new { });

        Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
    }

    [Fact]
    public async Task KitNamingAnotherServerIsRefused()
    {
        // The second argument gives the server another name, so the kit in an otherwise valid
        // token names a different server and is refused with 403 rather than 401.
        using var server = new Server(standIn, "another-server");
        HttpClient client = await server.ClientFor("ivanov");

        HttpResponseMessage response = await client.PostAsJsonAsync("/api/client/session/get-use-groups-changing-variants", new { });

        Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
    }
}
