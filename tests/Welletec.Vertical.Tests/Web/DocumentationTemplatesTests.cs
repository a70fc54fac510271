/*
 * Exercises /api/documentation/templates as a user. The main test creates templates with unique
 * names, finds them by key and by name, stores and reads their content and attributes, and
 * downloads several contents as a zip. It also renames a template, lists the templates linked into
 * a templates package made in the PLM, and deletes one template. Other tests check which unknown
 * ids give 404, and that renaming onto a taken name fails without changing the template. Post
 * returns the status and raw text without asserting, Json requires 200 before parsing, and Create
 * posts a fixed set of fields.
 */
using System.IO.Compression;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using Xunit;

namespace Welletec.Vertical.Tests.Web;

/// <summary>
/// Report templates (type 116 Шаблон ТД) and templates packages (117 Комплект шаблонов ТД, link "Состоит из ...")
/// through the server on the stand-in.
/// </summary>
[Collection(nameof(ModelServer))]
public class DocumentationTemplatesTests(ModelServer fixture)
{
    /// <summary>
    /// Route prefix for every request in this class.
    /// </summary>
    private const string Base = "/api/documentation/templates";

    private static readonly Guid RestoreReportBuilderSettingsId = Guid.Parse("6e80788b-9ac9-441f-a82a-4038ccdf91b5");

    /// <summary>
    /// Appends a dash and 32 hex digits, keeps the first 20 characters, then adds "-H35". For
    /// example, "Карта А" (7 characters) becomes "Карта А-" followed by 12 hex digits and "-H35"; a
    /// name of 20 or more characters would lose the random part.
    /// </summary>
    private static string Unique(string name) => $"{name}-{Guid.NewGuid():N}"[..20] + "-H35";

    /// <summary>
    /// Used directly where a refusal is expected, since it neither asserts the status nor parses
    /// the body.
    /// </summary>
    private static async Task<(int Status, string Text)> Post(HttpClient client, string path, object body)
    {
        HttpResponseMessage response = await client.PostAsJsonAsync(path, body);
        return ((int)response.StatusCode, await response.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// Passes the reply text as the assert message, so a failure shows the server's error.
    /// </summary>
    private static async Task<JsonElement> Json(HttpClient client, string path, object body)
    {
        (int status, string text) = await Post(client, path, body);
        Assert.True(status == 200, text);
        return JsonDocument.Parse(text).RootElement;
    }

    /// <summary>
    /// Every template gets code КТП, caption Карта, form 1 and standard ГОСТ 3.1118; later asserts
    /// read these values back.
    /// </summary>
    private static async Task<int> Create(HttpClient client, string name, bool isOperational = false, Guid key = default) =>
        (await Json(client, $"{Base}/create", new { name, key, isOperational, code = "КТП", caption = "Карта", form = "1", standard = "ГОСТ 3.1118" })).GetInt32();

    [Fact]
    public async Task TemplatesAreImportedCreatedFoundChangedPackedAndDeleted()
    {
        // The restore must succeed so that the Маршрутная карта template and its file exist.
        Assert.Equal(Welletec.Vertical.Core.TechProcessState.Succeed, await ModelServer.RunAction(await fixture.Server.ClientFor("admin"), RestoreReportBuilderSettingsId));
        HttpClient user = await fixture.Server.ClientFor("ivanov");
        // Single fails unless exactly one template carries this name.
        JsonElement routeCard = (await Json(user, $"{Base}/get-all-with-files", new { })).EnumerateArray().Single(t => t.GetProperty("name").GetString() == "Маршрутная карта");
        Assert.Equal("Маршрутная карта.vrp", routeCard.GetProperty("fileName").GetString());

        string nameA = Unique("Карта А"), nameB = Unique("Карта Б");
        Guid keyB = Guid.NewGuid();
        int a = await Create(user, nameA, isOperational: true), b = await Create(user, nameB, key: keyB);
        Assert.Contains((await Json(user, $"{Base}/get-all", new { })).EnumerateArray(), t => t.GetProperty("id").GetInt32() == b);
        // The body is the bare template id, not an object.
        JsonElement readA = await Json(user, $"{Base}/get-by-id", a);
        Assert.True(readA.GetProperty("isOperational").GetBoolean());
        Assert.Equal("ГОСТ 3.1118", readA.GetProperty("standard").GetString());
        // Looking up by key finds b; looking up by name finds a.
        Assert.Equal(b, (await Json(user, $"{Base}/find", new { key = keyB })).GetProperty("id").GetInt32());
        Assert.Equal(a, (await Json(user, $"{Base}/find", new { name = nameA })).GetProperty("id").GetInt32());

        byte[] content = Encoding.UTF8.GetBytes("{\"description\":{\"name\":\"H35\"},\"pages\":[]}");
        // PostAsJsonAsync sends the byte array as a base64 JSON string, while get-content below is
        // expected to return the raw bytes unchanged.
        Assert.Equal(200, (await Post(user, $"{Base}/{a}/update-content", content)).Status);
        Assert.Equal(content, await (await user.PostAsJsonAsync($"{Base}/{a}/get-content", new { })).Content.ReadAsByteArrayAsync());
        // Once content is stored, the template's file name is its name plus ".vrp".
        Assert.Equal($"{nameA}.vrp", (await Json(user, $"{Base}/get-all-with-files", new { })).EnumerateArray()
            .Single(t => t.GetProperty("id").GetInt32() == a).GetProperty("fileName").GetString());
        using (var zip = new ZipArchive(await (await user.PostAsJsonAsync($"{Base}/get-contents", new[] { a, b, routeCard.GetProperty("id").GetInt32() })).Content.ReadAsStreamAsync()))
        {
            // b was never given content, so only a's file and the route card's file are expected;
            // Order sorts the entry names before comparing.
            Assert.Equal(new[] { $"{nameA}.vrp", "Маршрутная карта.vrp" }, zip.Entries.Select(e => e.FullName).Order());
        }

        Assert.Empty((await Json(user, $"{Base}/{a}/attributes/get-all", new { })).EnumerateArray());
        var attributes = new object[] { new { name = "Цех", displayName = "Цех", valueType = 4, defaultValue = "12", valueList = new[] { "12", "14" } },
                                        new { name = "Листов", displayName = "Листов", valueType = 2, defaultValue = "3", minValue = "1", maxValue = "10" } };
        // Both attributes are stored in the order sent, with their value list and their range.
        Assert.Equal(200, (await Post(user, $"{Base}/{a}/attributes/update", attributes)).Status);
        JsonElement stored = await Json(user, $"{Base}/{a}/attributes/get-all", new { });
        Assert.Equal(new[] { "Цех", "Листов" }, stored.EnumerateArray().Select(x => x.GetProperty("name").GetString()));
        Assert.Equal("14", stored[0].GetProperty("valueList")[1].GetString());
        Assert.Equal("10", stored[1].GetProperty("maxValue").GetString());

        string renamed = Unique("Карта Б2");
        // The update sends every field again, including the same key, with a new name, code and
        // operational flag.
        Assert.Equal(200, (await Post(user, $"{Base}/{b}/update", new { name = renamed, key = keyB, isOperational = true, code = "МК", caption = "Маршрутная", form = "2", standard = "ГОСТ 3.1105" })).Status);
        JsonElement readB = await Json(user, $"{Base}/get-by-id", b);
        Assert.Equal((renamed, "МК", true), (readB.GetProperty("name").GetString(), readB.GetProperty("code").GetString(), readB.GetProperty("isOperational").GetBoolean()));

        var plm = await PlmData.Create(fixture, "templates");
        int package = await plm.Object("Комплект шаблонов ТД", "Комплект");
        foreach (string child in new[] { renamed, nameA })
        {
            // Templates made through the API are addressed in the PLM by their full name with
            // version 1, while the package uses its PlmData name.
            await plm.Client.EditObject.UpLinkAsync(new Welletec.Vertical.Loodsman.UpLinkInputDto { ParentType = "Комплект шаблонов ТД", ParentProduct = plm.Name("Комплект"), ParentVersion = "1",
                ChildType = "Шаблон ТД", ChildProduct = child, ChildVersion = "1", LinkType = "Состоит из ..." }, default);
        }
        // Templates come back in link order: b, renamed and linked first, then a.
        Assert.Equal(new[] { b, a }, (await Json(user, $"{Base}/packages/{package}/get-all-templates", new { })).EnumerateArray().Select(t => t.GetProperty("id").GetInt32()));

        int c = await Create(user, Unique("Карта В"));
        Assert.Equal(200, (await Post(user, $"{Base}/{c}/delete", new { })).Status);
        // After the delete, both the template and its attributes read as not found.
        Assert.Equal(404, (await Post(user, $"{Base}/get-by-id", c)).Status);
        Assert.Equal(404, (await Post(user, $"{Base}/{c}/attributes/get-all", new { })).Status);
    }

    [Fact]
    public async Task UnknownTemplatesAndPackagesAreNotFound()
    {
        HttpClient user = await fixture.Server.ClientFor("ivanov");
        // An id expected to match no template.
        const int unknown = 5599999;
        Assert.Equal(404, (await Post(user, $"{Base}/get-by-id", unknown)).Status);
        foreach (string path in new[] { "attributes/get-all", "update", "delete" })
        {
            // The same body is sent to each of the three paths; each must report not found.
            Assert.Equal(404, (await Post(user, $"{Base}/{unknown}/{path}", new { name = "x" })).Status);
        }
        Assert.Equal(404, (await Post(user, $"{Base}/{unknown}/attributes/update", Array.Empty<object>())).Status);
        Assert.Equal(404, (await Post(user, $"{Base}/{unknown}/update-content", new byte[] { 1 })).Status);
        (int status, string text) = await Post(user, $"{Base}/{unknown}/get-content", new { });
        // Unlike the other routes, get-content of an unknown id answers 200 with an empty body.
        Assert.Equal((200, ""), (status, text));

        // A template is not a templates package; a find with neither key nor name finds nothing.
        int template = await Create(user, Unique("Карта Г"));
        Assert.Equal(404, (await Post(user, $"{Base}/packages/{template}/get-all-templates", new { })).Status);
        Assert.Equal(404, (await Post(user, $"{Base}/packages/{unknown}/get-all-templates", new { })).Status);
        Assert.Equal(404, (await Post(user, $"{Base}/find", new { })).Status);
    }

    [Fact]
    public async Task RenamingOntoAnotherTemplateIsRefusedAndChangesNothing()
    {
        HttpClient user = await fixture.Server.ClientFor("ivanov");
        string taken = Unique("Карта Д"), own = Unique("Карта Е");
        await Create(user, taken);
        int template = await Create(user, own);

        (int status, string text) = await Post(user, $"{Base}/{template}/update", new { name = taken, code = "ИЗМ" });
        // The rename is refused with 500, and the reply text contains "already exists".
        Assert.Equal(500, status);
        Assert.Contains("already exists", text);
        JsonElement read = await Json(user, $"{Base}/get-by-id", template);
        // The template keeps its own name and its original code КТП, so neither field of the
        // refused update was written.
        Assert.Equal((own, "КТП"), (read.GetProperty("name").GetString(), read.GetProperty("code").GetString()));

        // An unknown key falls back to the name.
        Assert.Equal(template, (await Json(user, $"{Base}/find", new { key = Guid.NewGuid(), name = own })).GetProperty("id").GetInt32());
    }
}
