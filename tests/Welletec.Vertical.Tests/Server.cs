using System.Net.Http.Headers;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;

namespace Welletec.Vertical.Tests;

/// <summary>
/// The real server with its own settings, pointed at a started stand-in.
/// </summary>
public sealed class Server(StandIn standIn, string serverIdentifier = "vertical-server") : WebApplicationFactory<Welletec.Vertical.Web.Server.Program>
{
    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.ConfigureAppConfiguration(config => config.AddInMemoryCollection(new Dictionary<string, string>
        {
            ["serverIdentifier"] = serverIdentifier,
            ["commonServer:remoteAddress"] = standIn.Address,
            ["commonServer:localAddress"] = standIn.Address,
        }));
    }

    /// <summary>
    /// A client of the server that carries the user's token from the stand-in's sign-in.
    /// </summary>
    public async Task<HttpClient> ClientFor(string user)
    {
        HttpClient client = CreateClient();
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", await standIn.SignIn(user));
        return client;
    }
}
