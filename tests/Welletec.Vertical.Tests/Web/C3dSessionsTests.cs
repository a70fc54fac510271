using System.Net;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using StandInServer.Plm;
using Xunit;

namespace Welletec.Vertical.Tests.Web;

/// <summary>
/// A 3D viewing session keyed by the route's GUID; open prepares the object's c3d view in the PLM and points the
/// session at it, update points it at another object's model, close deletes it.
/// </summary>
[Collection(nameof(ModelServer))]
public class C3dSessionsTests(ModelServer fixture)
{
    [Fact]
    public async Task SessionOpensShowsAnotherModelAndCloses()
    {
        HttpClient user = await fixture.Server.ClientFor("ivanov");
        var plm = await PlmData.Create(fixture, "c3d");
        // Both documents hang under one part through the "Документация" link, and each gets a
        // file, so either can be the session's model.
        int part = await plm.Object("Деталь", "PART");
        int first = await plm.Object("Документ", "DOC1"), second = await plm.Object("Документ", "DOC2");
        await plm.Link(part, first, "Документация");
        await plm.Link(part, second, "Документация");
        await AddFile(plm, first);
        await AddFile(plm, second);
        // A new GUID per test keeps this session apart from anything else run against the shared
        // ModelServer fixture.
        Guid session = Guid.NewGuid();

        Assert.Equal(HttpStatusCode.NoContent, (await Post(user, session, "open", first)).StatusCode);
        // The model list is captured before the next call changes the store, so the final
        // assertions can compare what open and update each left behind.
        List<string> opened = Models(session);
        bool viewMade = Store.SecondaryViews.Any(view => view.VersionId == first && view.FileExtension == "c3d");
        Assert.Equal(HttpStatusCode.NoContent, (await Post(user, session, "update", second)).StatusCode);
        List<string> replaced = Models(session);
        Assert.Equal(HttpStatusCode.NoContent, (await Post(user, session, "close", second)).StatusCode);

        Assert.Equal([Address(first)], opened);
        Assert.True(viewMade);
        Assert.Equal([Address(second)], replaced);
        // After close, no session with this GUID remains in the store, so Models returns null
        // rather than an empty list.
        Assert.Null(Models(session));
    }

    [Fact]
    public async Task UnknownObjectsObjectsWithoutFilesAndUnknownSessionsAreRefused()
    {
        HttpClient user = await fixture.Server.ClientFor("ivanov");
        var plm = await PlmData.Create(fixture, "c3d");
        int part = await plm.Object("Деталь", "PART");
        Guid session = Guid.NewGuid();

        // No object created by PlmData is expected to carry int.MaxValue, so this open names an
        // unknown object.
        HttpResponseMessage unknown = await Post(user, session, "open", int.MaxValue);
        HttpResponseMessage noFile = await Post(user, session, "open", part);

        // The server answers every PLM error with 500 and the PLM's title as the detail.
        Assert.Equal(HttpStatusCode.InternalServerError, unknown.StatusCode);
        Assert.Equal($"Объект {int.MaxValue} не найден", (await unknown.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("detail").GetString());
        Assert.Equal(HttpStatusCode.InternalServerError, noFile.StatusCode);
        // Neither failed open may leave a session entry behind.
        Assert.Null(Models(session));
        // Closing a session that was never opened is refused with the same 500 as the other PLM
        // errors.
        Assert.Equal(HttpStatusCode.InternalServerError, (await Post(user, session, "close", part)).StatusCode);
    }

    private PlmStore Store => fixture.StandIn.App.Services.GetRequiredService<PlmStore>();

    private List<string> Models(Guid session)
    {
        // The server's handlers change C3dSessions concurrently, so the lookup and the ToList copy
        // both happen under Store.Sync.
        lock (Store.Sync)
        {
            return Store.C3dSessions.FirstOrDefault(item => item.Uuid == session.ToString())?.Models.ToList();
        }
    }

    private string Address(int id) => $"local://{Convert.ToBase64String(Encoding.UTF8.GetBytes(Store.DatabaseName))}/{id}.c3d";

    /// <summary>
    /// Attaches a file named model.c3d, whose content is the UTF-8 bytes of "model", to the given
    /// document.
    /// </summary>
    private static Task AddFile(PlmData plm, int document) =>
        plm.Client.File.AddAsync(document, "model.c3d", string.Empty, DateTime.Now, DateTime.Now, Encoding.UTF8.GetBytes("model"), default);

    /// <summary>
    /// Sends the JSON body {"id": id} to /api/c3d/sessions/{session}/{method}, where method is
    /// open, update or close.
    /// </summary>
    private static Task<HttpResponseMessage> Post(HttpClient user, Guid session, string method, int id) =>
        user.PostAsJsonAsync($"/api/c3d/sessions/{session}/{method}", new { id });
}
