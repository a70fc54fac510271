/*
 * Each test opens a checkout of a fresh assembly as ivanov and sends every request through Send,
 * which adds the tech-data-context header naming the context object and checkout. Context carries
 * the client, the PLM data, the checkout id and the root object; with-copies change one of these
 * for a single call. Objects and links are set up through PlmData. Attributes, binary content,
 * external fill, link entry attributes and controlled parameters are then changed and read through
 * the server, and bad names, formats, contexts and links are matched to 404 or 422.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Welletec.Vertical.Loodsman;
using Xunit;

namespace Welletec.Vertical.Tests.Web;

/// <summary>
/// Attributes of objects and of link entries, and controlled parameters, through the server on the stand-in,
/// changed inside a checkout (the tech-data-context header names it; outside one every attribute is read-only).
/// </summary>
[Collection(nameof(ModelServer))]
public class AttributesTests(ModelServer fixture)
{
    /// <summary>
    /// Unit ids sent with Масса values. 2500 in Gram reads back as 2.5, and 0.004 in Tonne is
    /// stored as base value 4; both fit a base unit of 1000 grams.
    /// </summary>
    private const string Gram = "a0c8e2b4-5d1f-4e3a-9b7c-000000000003", Tonne = "a0c8e2b4-5d1f-4e3a-9b7c-000000000004";

    /// <summary>
    /// Body is filled only for a non-empty JSON answer and is otherwise default, so reading it
    /// after a 204 throws. Bytes keeps the raw content for binary reads.
    /// </summary>
    private sealed record Answer(int Status, JsonElement Body, byte[] Bytes);

    private sealed record Context(HttpClient User, PlmData Plm, int Checkout, int Root);

    private static async Task<Answer> Post(Context context, string path, object body) => await Send(context, path, JsonContent.Create(body));

    private static async Task<Answer> Send(Context context, string path, HttpContent content)
    {
        using var request = new HttpRequestMessage(HttpMethod.Post, path) { Content = content };
        // The header is sent on every call, including with Checkout 0 before a checkout exists and
        // when a test sets Checkout to 0 to act outside one.
        request.Headers.Add("tech-data-context", JsonSerializer.Serialize(new { objectId = context.Root, checkoutId = context.Checkout }));
        HttpResponseMessage response = await context.User.SendAsync(request);
        byte[] bytes = await response.Content.ReadAsByteArrayAsync();
        // Matching json in the media type accepts both application/json and problem+json answers;
        // some tests read the detail of the latter.
        bool json = bytes.Length > 0 && response.Content.Headers.ContentType?.MediaType?.Contains("json") == true;
        return new Answer((int)response.StatusCode, json ? JsonSerializer.Deserialize<JsonElement>(bytes) : default, bytes);
    }

    /// <summary>
    /// The value is JSON text: a quoted string, a bare number, an object with value and
    /// measurementUnitId, or null.
    /// </summary>
    private static Task<Answer> Update(Context context, int id, string name, string json) =>
        Post(context, $"/api/objects/{id}/attributes/update-by-name", new { name, value = json });

    private static Task<Answer> SetBinary(Context context, int id, string name, byte[] data)
    {
        var form = new MultipartFormDataContent { { new StringContent(name), "Name" } };
        // With null data, only the Name field is sent.
        if (data != null)
        {
            form.Add(new ByteArrayContent(data), "Data", "data.bin");
        }

        return Send(context, $"/api/objects/{id}/attributes/set-binary-content-by-name", form);
    }

    /// <summary>
    /// Takes the value of the answer's first item, the only name asked for.
    /// </summary>
    private static async Task<JsonElement> Value(Context context, int id, string name) =>
        (await Post(context, $"/api/objects/{id}/attributes/get-by-names", new { attributesNames = new[] { name } })).Body[0].GetProperty("value");

    /// <summary>
    /// A checkout of a new assembly as ivanov, with the assembly as the context object.
    /// </summary>
    private async Task<Context> Open()
    {
        HttpClient user = await fixture.Server.ClientFor("ivanov");
        var plm = await PlmData.Create(fixture, "attributes");
        int assembly = await plm.Object("Сборочная единица", "ASM");
        // The checkout is created under a context whose Checkout is still 0; the record is then
        // copied with the new id.
        var context = new Context(user, plm, 0, assembly);
        int checkout = (await Post(context, "/api/checkouts/create", new { objectId = assembly, description = "attributes" })).Body.GetProperty("id").GetInt32();
        return context with { Checkout = checkout };
    }

    [Fact]
    public async Task AttributesLinkEntriesAndControlledParametersAreReadAndChanged()
    {
        Context context = await Open();
        PlmData plm = context.Plm;
        int part = await plm.Object("Деталь", "PART"), tool = await plm.Object("Оснастка", "TOOL"), technology = await plm.Object("Технология", "TP");
        int link = await plm.Link(context.Root, part, "Состоит из ...");
        // Two entries are added to the one link; only the first is used below.
        int[] entries = (await plm.Client.EditObject.AddLinkEntriesAsync([new() { LinkId = link }, new() { LinkId = link }], default)).Select(item => item.LinkEntryId).ToArray();

        Assert.Equal(204, (await Update(context, part, "Наименование", "\"Вал\"")).Status);
        Assert.Equal(204, (await Update(context, part, "Масса", $"{{\"value\":2500,\"measurementUnitId\":\"{Gram}\"}}")).Status);
        Assert.Equal(204, (await Update(context, technology, "Дата утверждения", "\"2025-02-03T00:00:00\"")).Status);
        Assert.Equal(204, (await Update(context, tool, "Вид оснастки", "\"Режущий инструмент\"")).Status);
        Assert.Equal(204, (await SetBinary(context, part, "Эскиз", [1, 2, 3])).Status);
        JsonElement all = (await Post(context, $"/api/objects/{part}/attributes/get-all", new { })).Body;
        JsonElement filled = (await Post(context, $"/api/objects/{part}/attributes/fill-external-data", new { names = new[] { "Наименование", "Материал" }, location = "std-parts/bolts/m10x40" })).Body;

        Dictionary<string, JsonElement> values = all.EnumerateArray().ToDictionary(item => item.GetProperty("name").GetString(), item => item.GetProperty("value"));
        Assert.Equal("Вал", values["Наименование"].GetString());
        Assert.Equal(2.5, values["Масса"].GetProperty("value").GetDouble());
        // get-all gives the binary attribute as base64; bytes 1, 2, 3 encode to AQID.
        Assert.Equal("AQID", values["Эскиз"].GetString());
        Assert.Equal(new byte[] { 1, 2, 3 }, (await Post(context, $"/api/objects/{part}/attributes/get-binary-content-by-name", new { name = "Эскиз" })).Bytes);
        Assert.Equal("2025-02-03T00:00:00", (await Value(context, technology, "Дата утверждения")).GetString());
        Assert.Equal("Режущий инструмент", (await Value(context, tool, "Вид оснастки")).GetString());
        // The fill answers each name in order: Наименование was filled and Материал was not. The
        // name read afterwards holds the filled text, not the value set earlier.
        Assert.Equal(new[] { true, false }, filled.EnumerateArray().Select(item => item.GetProperty("wasFilled").GetBoolean()));
        Assert.Equal("Болт М10х40 ГОСТ 7798-70", (await Value(context, part, "Наименование")).GetString());

        string entry = $"/api/links/{link}/entries/{entries[0]}/attributes";
        Assert.Equal(204, (await Post(context, entry + "/update-by-name", new { name = "Количество", value = "3" })).Status);
        // The value 3, sent as JSON text, reads back as the number 3.0 among the entry's
        // attributes.
        Assert.Contains(3.0, (await Post(context, entry + "/get-all", new { })).Body.EnumerateArray().Select(item => item.GetProperty("value")).Where(item => item.ValueKind == JsonValueKind.Number).Select(item => item.GetDouble()));
        // The stand-in's entries are discrete ones; with no tech-link entry left the link goes too.
        Assert.Equal(204, (await Post(context, $"/api/links/{link}/entries/delete-by-ids", new { ids = new[] { entries[0] } })).Status);
        Assert.Empty((await Post(context, $"/api/objects/{context.Root}/children/get-all", new { })).Body.EnumerateArray());

        int operation = await plm.Object("Операция", "005"), control = await plm.Object("Операция контроля", "010"), parameter = await plm.Object("Параметр", "P1");
        await plm.Link(technology, operation, "Операции технологии");
        int controlLink = await plm.Link(technology, control, "Операции технологии");
        await plm.Link(operation, parameter, "Параметры операции");
        // The call runs with the technology as context object. The parameter linked to the
        // ordinary operation is then expected as the control operation's single child, with the
        // parameter as its sourceObject.
        Assert.Equal(200, (await Post(context with { Root = technology }, "/api/controlled-parameters/update", new { linkId = controlLink, filter = "" })).Status);
        JsonElement controlled = (await Post(context, $"/api/objects/{control}/children/get-all", new { })).Body;
        Assert.Equal(parameter, Assert.Single(controlled.EnumerateArray()).GetProperty("sourceObject").GetProperty("id").GetInt32());
    }

    [Fact]
    public async Task NumbersAreStoredInTheBaseUnitAndValuesKeepTheirFormats()
    {
        Context context = await Open();
        int part = await context.Plm.Object("Деталь", "PART");

        Assert.Equal(204, (await Update(context, part, "Масса", $"{{\"value\":0.004,\"measurementUnitId\":\"{Tonne}\"}}")).Status);
        // The stored row is read from the PLM, not through the server, to see the base value and
        // unit id kept.
        var stored = (await context.Plm.Client.ObjectInfo.GetInfoAboutVersionAsync("Деталь", context.Plm.Name("PART"), "1", part, 3, default))
            .OfType<GetInfoAboutVersionMode3OutputDto>().Single(item => item.Name == "Масса");
        // 0.004 sent in Tonne is kept as base value 4, with Tonne still as the unit id.
        Assert.Equal(("4", Tonne), (stored.BaseValue, stored.IdUnit));
        // A bare number with no unit is accepted and read back unchanged.
        Assert.Equal(204, (await Update(context, part, "Масса", "1.5")).Status);
        Assert.Equal(1.5, (await Value(context, part, "Масса")).GetDouble());
        Assert.Equal(422, (await Update(context, part, "Масса", "\"тяжёлая\"")).Status);
        // A comma decimal is not a JSON number, so it is refused like text, and the earlier 1.5
        // stays.
        Assert.Equal(422, (await Update(context, part, "Масса", "1,5")).Status);
        Assert.Equal(1.5, (await Value(context, part, "Масса")).GetDouble());
        // JSON null clears the value, which then reads back as null.
        Assert.Equal(204, (await Update(context, part, "Масса", "null")).Status);
        Assert.Equal(JsonValueKind.Null, (await Value(context, part, "Масса")).ValueKind);
        // A value outside the attribute's list is refused with a problem detail.
        Answer outsideList = await Update(context, await context.Plm.Object("Оснастка", "TOOL"), "Вид оснастки", "\"Молоток\"");
        Assert.Contains("не входит в список", outsideList.Body.GetProperty("detail").GetString());
    }

    [Fact]
    public async Task UnknownNamesWrongFormatsAndOtherLinksAreRefused()
    {
        Context context = await Open();
        int part = await context.Plm.Object("Деталь", "PART"), operation = await context.Plm.Object("Операция", "005");
        int link = await context.Plm.Link(context.Root, part, "Состоит из ...");
        int entry = (await context.Plm.Client.EditObject.AddLinkEntriesAsync([new() { LinkId = link }], default)).Single().LinkEntryId;

        // This attribute belongs to the technology, not the part. On the part it is an unknown
        // name and gives 404, while an attribute of the wrong kind gives 422.
        Assert.Equal(404, (await Update(context, part, "Дата утверждения", "\"2025-02-03T00:00:00\"")).Status);
        Assert.Equal(404, (await SetBinary(context, part, "Нет такого", [1])).Status);
        Assert.Equal(422, (await SetBinary(context, part, "Наименование", [1])).Status);
        Assert.Equal(422, (await Post(context, $"/api/objects/{part}/attributes/get-binary-content-by-name", new { name = "Наименование" })).Status);
        // Checkout 0 acts outside a checkout, where attributes are read-only, so the change gives
        // 422.
        Assert.Equal(422, (await Update(context with { Checkout = 0 }, part, "Наименование", "\"Вал\"")).Status);
        Assert.Equal(404, (await Post(context, $"/api/objects/{part}/attributes/fill-external-data", new { names = new[] { "Нет такого" }, location = "std-parts/bolts/m10x40" })).Status);
        Assert.Equal(422, (await Post(context, $"/api/links/{link}/entries/{entry}/attributes/update-by-name", new { name = "Позиция", value = "\"первая\"" })).Status);
        Assert.Equal(404, (await Post(context, $"/api/links/{link}/entries/{entry}/attributes/update-by-name", new { name = "Нет такого", value = "1" })).Status);
        // One unknown id fails the whole call with 404. The root still has its child afterwards,
        // so the valid entry was not deleted either.
        Assert.Equal(404, (await Post(context, $"/api/links/{link}/entries/delete-by-ids", new { ids = new[] { entry, int.MaxValue } })).Status);
        Assert.Single((await Post(context, $"/api/objects/{context.Root}/children/get-all", new { })).Body.EnumerateArray());
        // A link from an operation to a parameter is refused as a controlled-parameters link with
        // 422, unlike the control operation's link in the first test. A link id that does not
        // exist gives 404.
        Assert.Equal(422, (await Post(context, "/api/controlled-parameters/update", new { linkId = await context.Plm.Link(operation, await context.Plm.Object("Параметр", "P1"), "Параметры операции") })).Status);
        Assert.Equal(404, (await Post(context, "/api/controlled-parameters/update", new { linkId = int.MaxValue })).Status);
    }
}
