/*
 * Tests the secondary-views routes of a document, whose views are the files attached to it. Each
 * test builds its own objects through PlmData, adds files with fixed creation times, then reads
 * the views back through /api/objects/{id}/secondary-views/. The private Post helper builds the
 * route from an object id and a method name, and Read additionally requires 200 and parses the
 * JSON body. The first test checks numbering, extensions, creators, dates, the current view and
 * raw content. The second maps unknown ids, empty documents and non-documents to 404, 204 and 422.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using Xunit;

namespace Welletec.Vertical.Tests.Web;

/// <summary>
/// Secondary views of a document, which 002 reads as the files of the document version, numbered in the PLM's
/// order, with the creator of the version; the current view is the last one without a parent.
/// </summary>
[Collection(nameof(ModelServer))]
public class SecondaryViewsTests(ModelServer fixture)
{
    [Fact]
    public async Task ViewsOfADocumentAreItsFiles()
    {
        HttpClient user = await fixture.Server.ClientFor("ivanov");
        var plm = await PlmData.Create(fixture, "views");
        int part = await plm.Object("Деталь", "PART");
        int document = await plm.Object("Документ", "DOC", "Чертёж");
        await plm.Link(part, document, "Документация");
        // The two files get creation times a day apart, so their order and the later file's role
        // as the current view can be asserted.
        await AddFile(plm, document, "sheet.pdf", "sheet", new DateTime(2024, 3, 1, 10, 0, 0));
        await AddFile(plm, document, "model.c3d", "model", new DateTime(2024, 3, 2, 10, 0, 0));

        JsonElement all = await Read(user, document, "get-all", new { });
        // The ids are taken by position, relying on get-all returning the views in the order the
        // files were added, which the number assertions below confirm.
        int sheet = all[0].GetProperty("id").GetInt32(), model = all[1].GetProperty("id").GetInt32();
        JsonElement current = await Read(user, document, "get-current", new { });
        JsonElement byId = await Read(user, document, "get-by-id", new { id = sheet });
        // get-content takes the view id in the path rather than in the body, unlike get-by-id.
        HttpResponseMessage content = await Post(user, document, $"{model}/get-content", new { });

        // Views are numbered from "1" as strings in insertion order, and the extension is the file
        // name's suffix without the dot.
        Assert.Equal(["1", "2"], all.EnumerateArray().Select(view => view.GetProperty("number").GetString()));
        Assert.Equal(["pdf", "c3d"], all.EnumerateArray().Select(view => view.GetProperty("fileExtension").GetString()));
        Assert.All(all.EnumerateArray(), view => Assert.Equal("ivanov", view.GetProperty("creatorName").GetString()));
        Assert.Equal(401, all[0].GetProperty("creatorId").GetInt32());
        // The creation time was passed as a DateTime without a kind and comes back as the same
        // clock time with a zero offset.
        Assert.Equal(new DateTimeOffset(2024, 3, 1, 10, 0, 0, TimeSpan.Zero), byId.GetProperty("creationDate").GetDateTimeOffset());
        // The current view is the later of the two files, the model file added second.
        Assert.Equal(model, current.GetProperty("id").GetInt32());
        Assert.Equal("pdf", byId.GetProperty("fileExtension").GetString());
        // Content is sent as raw bytes with a generic octet-stream type, and the body is the exact
        // text given to AddFile.
        Assert.Equal("application/octet-stream", content.Content.Headers.ContentType?.MediaType);
        Assert.Equal("model", await content.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task UnknownViewsObjectsWithoutFilesAndNonDocumentsAreRefused()
    {
        HttpClient user = await fixture.Server.ClientFor("ivanov");
        var plm = await PlmData.Create(fixture, "views");
        int part = await plm.Object("Деталь", "PART");
        // An object of the document type with no files, used for the empty-list and no-content
        // cases.
        int empty = await plm.Object("Документ", "EMPTY");
        int document = await plm.Object("Документ", "DOC");
        await AddFile(plm, document, "sheet.pdf", "sheet", DateTime.Now);
        // The view id belongs to the document with a file and is reused below to ask for it
        // through other objects.
        int view = (await Read(user, document, "get-all", new { }))[0].GetProperty("id").GetInt32();

        Assert.Empty((await Read(user, empty, "get-all", new { })).EnumerateArray());
        // With no views, get-current answers 204 with no body, while get-all still answers 200
        // with an empty array.
        Assert.Equal(HttpStatusCode.NoContent, (await Post(user, empty, "get-current", new { })).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await Post(user, document, "get-by-id", new { id = int.MaxValue })).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await Post(user, document, $"{int.MaxValue}/get-content", new { })).StatusCode);
        // An object id that does not exist gives 404 before any view lookup.
        Assert.Equal(HttpStatusCode.NotFound, (await Post(user, int.MaxValue, "get-all", new { })).StatusCode);
        // A view belongs to its document: asked through another object it is not found.
        Assert.Equal(HttpStatusCode.NotFound, (await Post(user, empty, $"{view}/get-content", new { })).StatusCode);
        HttpResponseMessage notDocument = await Post(user, part, "get-current", new { });
        // An existing object that is not a document gives 422 with a problem body whose detail
        // names the reason.
        Assert.Equal(HttpStatusCode.UnprocessableEntity, notDocument.StatusCode);
        Assert.Equal("This object is not a document.", (await notDocument.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("detail").GetString());
        // get-content makes no document check: a part (which has no files) answers 404, not 422.
        Assert.Equal(HttpStatusCode.NotFound, (await Post(user, part, $"{view}/get-content", new { })).StatusCode);
    }

    /// <summary>
    /// The created time is passed for both date arguments and the third argument is an empty
    /// string; the content is the UTF-8 bytes of the text, which get-content returns unchanged.
    /// </summary>
    private static Task AddFile(PlmData plm, int document, string name, string text, DateTime created) =>
        plm.Client.File.AddAsync(document, name, string.Empty, created, created, Encoding.UTF8.GetBytes(text), default);

    private static Task<HttpResponseMessage> Post(HttpClient user, int id, string method, object body) =>
        user.PostAsJsonAsync($"/api/objects/{id}/secondary-views/{method}", body);

    /// <summary>
    /// Fails the test on any status other than 200, then parses the JSON body, so callers that
    /// expect a refusal use Post instead.
    /// </summary>
    private static async Task<JsonElement> Read(HttpClient user, int id, string method, object body)
    {
        HttpResponseMessage response = await Post(user, id, method, body);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadFromJsonAsync<JsonElement>();
    }
}
