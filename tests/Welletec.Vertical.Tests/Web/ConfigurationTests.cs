/*
 * Tests the configuration endpoints with admin, ivanov and petrov clients. The global-settings
 * tests first run two restore actions as admin so the global read has data. They then change
 * componentsDefinitions.shared.colorPrimary and post the whole settings JSON as text/plain. One of
 * them listens on the notification hub through SignalR for the change message. The other checks
 * that version mismatches and a plain user are refused and the stored value stays. The user test
 * writes and reads settings and presentation models for one user, and checks they are hidden from
 * another.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.SignalR.Client;
using Welletec.Vertical.Core;
using Xunit;

namespace Welletec.Vertical.Tests.Web;

/// <summary>
/// Global and user settings, presentation models and plug-in names through the server; a global save reaches NotificationHub clients.
/// </summary>
[Collection(nameof(ModelServer))]
public class ConfigurationTests(ModelServer fixture)
{
    /// <summary>
    /// Ids of the restore actions GlobalSettingsStored runs through ModelServer.RunAction.
    /// </summary>
    private static readonly Guid RestoreSettingsId = Guid.Parse("D0F1C2A9-6E54-4F39-A9E1-274A98472D4D");

    private static readonly Guid RestorePresentationModelsId = Guid.Parse("A27B1F0C-9D23-4B41-B0AB-1F6F1E6D7C92");

    [Fact]
    public async Task GlobalSettingsSaveIsReadBackAndReachesHubClients()
    {
        HttpClient admin = await GlobalSettingsStored();
        JsonNode settings = await GetGlobal(admin);
        // "#" followed by the first six hex characters of a new GUID, seven characters in all, for
        // example "#1a2b3c".
        string marker = $"#{Guid.NewGuid():N}"[..7];
        // Replaces componentsDefinitions entirely, leaving only the shared primary colour.
        settings["componentsDefinitions"] = new JsonObject { ["shared"] = new JsonObject { ["colorPrimary"] = marker } };

        // Continuations run asynchronously, so the awaiting test code does not run inline on the
        // SignalR callback.
        var received = new TaskCompletionSource<JsonElement>(TaskCreationOptions.RunContinuationsAsynchronously);
        // The handler factory routes the hub connection through the in-memory test server. Long
        // polling keeps the transport on plain HTTP requests that this handler can carry.
        await using HubConnection hub = new HubConnectionBuilder()
            .WithUrl(new Uri(fixture.Server.Server.BaseAddress, "api/hubs/notification"), options =>
            {
                options.HttpMessageHandlerFactory = _ => fixture.Server.Server.CreateHandler();
                options.Transports = HttpTransportType.LongPolling;
            })
            .Build();
        // The first ReceiveMessage completes the task. TrySetResult ignores any later messages.
        hub.On<string, JsonElement>("ReceiveMessage", (_, message) => received.TrySetResult(message));
        // The hub is started before the save, so the broadcast cannot arrive before anyone
        // listens.
        await hub.StartAsync();

        HttpResponseMessage response = await admin.PostAsync("/api/configuration/global/settings/update", Text(settings));

        Assert.Equal(HttpStatusCode.NoContent, response.StatusCode);
        // Waits at most ten seconds. WaitAsync throws a TimeoutException if no message comes.
        JsonElement message = await received.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal((int)ServerMessageType.GlobalSettingsChanged, message.GetProperty("type").GetInt32());
        // Reading as ivanov, a plain user, shows that the saved globals are visible beyond the
        // admin.
        Assert.Equal(marker, (await GetGlobal(await fixture.Server.ClientFor("ivanov")))["componentsDefinitions"]["shared"]["colorPrimary"].ToString());
    }

    [Fact]
    public async Task GlobalSettingsUpdateRefusesOtherVersionsAndPlainUsers()
    {
        HttpClient admin = await GlobalSettingsStored();
        JsonNode settings = await GetGlobal(admin);
        // Snapshot of the stored definitions, compared at the end to prove none of the refused
        // updates wrote anything.
        string stored = settings["componentsDefinitions"].ToJsonString();
        settings["componentsDefinitions"] = new JsonObject { ["shared"] = new JsonObject { ["colorPrimary"] = "#refused" } };

        settings["version"] = "24.1.0.2";
        HttpResponseMessage otherBuild = await admin.PostAsync("/api/configuration/global/settings/update", Text(settings));
        settings["version"] = "24.0.0.1";
        HttpResponseMessage olderRelease = await admin.PostAsync("/api/configuration/global/settings/update", Text(settings));
        settings["version"] = "24.1.0.1";
        HttpResponseMessage byUser = await (await fixture.Server.ClientFor("ivanov")).PostAsync("/api/configuration/global/settings/update", Text(settings));

        Assert.Equal(HttpStatusCode.InternalServerError, otherBuild.StatusCode);
        Assert.Contains("does not match", await otherBuild.Content.ReadAsStringAsync());
        Assert.Equal(HttpStatusCode.InternalServerError, olderRelease.StatusCode);
        Assert.Contains("need to be updated", await olderRelease.Content.ReadAsStringAsync());
        Assert.Equal(HttpStatusCode.Forbidden, byUser.StatusCode);
        Assert.Equal(stored, (await GetGlobal(admin))["componentsDefinitions"].ToJsonString());
    }

    [Fact]
    public async Task UserSettingsAndPresentationModelsAreReadBackForTheirUserOnly()
    {
        HttpClient ivanov = await fixture.Server.ClientFor("ivanov");
        // A unique name marks this run's data, so the later check on petrov's settings cannot be
        // fooled by other runs.
        string name = $"H37-{Guid.NewGuid():N}";
        // parameters is a JSON string, not an object, and is expected back verbatim.
        var user = new JsonObject
        {
            ["recentTechnologies"] = new JsonArray(new JsonObject { ["displayName"] = name, ["location"] = "/a", ["isPinned"] = true, ["customData"] = new JsonObject { ["k"] = "v" } }),
            ["presentationModels"] = new JsonArray(Model(name, "[105]")),
            ["defaultPresentationModel"] = name,
            ["parameters"] = "{\"zoom\":2}",
            ["treeConfigurations"] = new JsonArray(new JsonObject { ["id"] = "t1", ["name"] = name, ["displayName"] = "Cols", ["columns"] = new JsonArray(), ["permissions"] = new JsonObject() }),
            ["defaultTreeConfiguration"] = name,
        };

        // The settings go out as text/plain, the same way as the global update.
        Assert.Equal(HttpStatusCode.NoContent, (await ivanov.PostAsync("/api/configuration/user/settings/update", Text(user))).StatusCode);
        JsonNode read = JsonNode.Parse(await (await ivanov.PostAsJsonAsync("/api/configuration/user/settings/get-all", new { })).Content.ReadAsStringAsync());
        Assert.Equal(name, read["recentTechnologies"][0]["displayName"].ToString());
        Assert.True(read["recentTechnologies"][0]["isPinned"].GetValue<bool>());
        Assert.Equal(name, read["presentationModels"][0]["name"].ToString());
        Assert.Equal(name, read["defaultPresentationModel"].ToString());
        Assert.Equal("{\"zoom\":2}", read["parameters"].ToString());
        Assert.Equal(name, read["treeConfigurations"][0]["name"].ToString());

        // Eleven recent technologies come back in the order they were written.
        string[] recent = Enumerable.Range(0, 11).Select(index => $"{name}-{index}").ToArray();
        // Each entry is cast to JsonNode so the array fits the JsonArray constructor.
        user["recentTechnologies"] = new JsonArray(recent.Select(item => (JsonNode)new JsonObject { ["displayName"] = item, ["location"] = "/a" }).ToArray());
        Assert.Equal(HttpStatusCode.NoContent, (await ivanov.PostAsync("/api/configuration/user/settings/update", Text(user))).StatusCode);
        read = JsonNode.Parse(await (await ivanov.PostAsJsonAsync("/api/configuration/user/settings/get-all", new { })).Content.ReadAsStringAsync());
        // All eleven come back, in exactly the order written.
        Assert.Equal(recent, read["recentTechnologies"].AsArray().Select(item => item["displayName"].ToString()));

        (await ivanov.PostAsJsonAsync("/api/configuration/user/presentation-models/update", new[] { Model(name + "-a", "[106]"), Model(name + "-b", "[107]") })).EnsureSuccessStatusCode();
        // get-all returns only the two models just written, in that order, with their filters as
        // sent.
        JsonArray models = JsonNode.Parse(await (await ivanov.PostAsJsonAsync("/api/configuration/user/presentation-models/get-all", new { })).Content.ReadAsStringAsync()).AsArray();
        Assert.Equal([name + "-a", name + "-b"], models.Select(model => model["name"].ToString()));
        Assert.Equal("[107]", models[1]["items"][0]["filter"].ToString());

        HttpClient petrov = await fixture.Server.ClientFor("petrov");
        // Petrov's settings carry no trace of the marker name written for ivanov.
        Assert.DoesNotContain(name, await (await petrov.PostAsJsonAsync("/api/configuration/user/settings/get-all", new { })).Content.ReadAsStringAsync());
        // A body holding the literal null is refused with 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await ivanov.PostAsync("/api/configuration/user/settings/update", new StringContent("null", Encoding.UTF8, "text/plain"))).StatusCode);
        JsonElement plugins = await (await ivanov.PostAsJsonAsync("/api/configuration/plugins/get-all-names", new { })).Content.ReadFromJsonAsync<JsonElement>();
        // The server reports no plug-in names.
        Assert.Equal(0, plugins.GetProperty("names").GetArrayLength());
    }

    /// <summary>
    /// Runs the restore actions that store the components and the presentation models the global read needs.
    /// </summary>
    private async Task<HttpClient> GlobalSettingsStored()
    {
        // Both actions must finish as Succeed before any global read or update in the tests.
        HttpClient admin = await fixture.Server.ClientFor("admin");
        Assert.Equal(TechProcessState.Succeed, await ModelServer.RunAction(admin, RestoreSettingsId));
        Assert.Equal(TechProcessState.Succeed, await ModelServer.RunAction(admin, RestorePresentationModelsId));
        return admin;
    }

    private static async Task<JsonNode> GetGlobal(HttpClient client)
    {
        HttpResponseMessage response = await client.PostAsJsonAsync("/api/configuration/global/settings/get-all", new { });
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return JsonNode.Parse(await response.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// Serializes the node to JSON and sends it as text/plain in UTF-8.
    /// </summary>
    private static StringContent Text(JsonNode node) => new(node.ToJsonString(), Encoding.UTF8, "text/plain");

    /// <summary>
    /// Builds a presentation model whose id, name and displayName are all the given name. It holds
    /// one item, which carries the filter and an empty nested item list.
    /// </summary>
    private static JsonObject Model(string name, string filter) => new()
    {
        ["id"] = name, ["name"] = name, ["displayName"] = name, ["description"] = "d", ["isSystem"] = false, ["isVisible"] = true,
        ["items"] = new JsonArray(new JsonObject { ["filter"] = filter, ["items"] = new JsonArray() }),
    };
}
