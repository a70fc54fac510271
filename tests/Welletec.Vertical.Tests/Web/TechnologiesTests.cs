/*
 * Tests the technology routes over HTTP on the shared ModelServer fixture, using objects each test
 * builds through PlmData. The private Post helper sends a JSON body and, when a checkout id is
 * given, a tech-data-context header. It returns the status with the parsed body, or a default
 * element when the body is empty. Changes that edit a technology's structure run inside a checkout
 * created at /api/checkouts/create for that technology. Reads run both with and without that
 * header. The tests cover filling from a template and unlinking, operation listing, templated
 * parts, renumbering and the status codes of refused requests.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Welletec.Vertical.Core;
using Xunit;

namespace Welletec.Vertical.Tests.Web;

/// <summary>
/// Technologies through the server on the stand-in: a template technology (the model's type "Типовая технология",
/// marked as a template) fills a technology's structure, which is unlinked again; operations, templated parts of a
/// prototype and renumbering under a technology.
/// </summary>
[Collection(nameof(ModelServer))]
public class TechnologiesTests(ModelServer fixture)
{
    /// <summary>
    /// Returns the status as an int with the body, so refusal tests can compare against plain
    /// numbers without asserting success first.
    /// </summary>
    private static async Task<(int Status, JsonElement Body)> Post(HttpClient user, string path, object body, int checkoutId = 0)
    {
        using var request = new HttpRequestMessage(HttpMethod.Post, path) { Content = JsonContent.Create(body) };
        // A checkout id of 0 means no checkout: the header is left out and the request is made
        // outside any checkout.
        if (checkoutId != 0)
        {
            // The header value is a JSON object with a single checkoutId property, for example
            // {"checkoutId":5}.
            request.Headers.Add("tech-data-context", JsonSerializer.Serialize(new { checkoutId }));
        }

        HttpResponseMessage response = await user.SendAsync(request);
        string text = await response.Content.ReadAsStringAsync();
        // An empty body yields a default JsonElement instead of a parse error; Clone detaches the
        // element from the parsed document so it stays usable after this method returns.
        return ((int)response.StatusCode, text.Length == 0 ? default : JsonDocument.Parse(text).RootElement.Clone());
    }

    /// <summary>
    /// Projects the name property of each array item, used to compare operation lists in order.
    /// </summary>
    private static IEnumerable<string> Names(JsonElement items) => items.EnumerateArray().Select(item => item.GetProperty("name").GetString());

    [Fact]
    public async Task TechnologyIsFilledFromTemplateAndUnlinked()
    {
        HttpClient user = await fixture.Server.ClientFor("ivanov");
        var plm = await PlmData.Create(fixture, "technologies");
        // The template is made with the template-technology type and the target with the plain
        // technology type, and only the target is checked out below.
        int template = await plm.Object("Типовая технология", "TT"), target = await plm.Object("Технология", "TP");
        await plm.Link(template, await plm.Object("Операция", "005"), "Операции технологии");
        await plm.Link(template, await plm.Object("Операция", "010"), "Операции технологии");
        // The target already has one operation, so template operations added to it come after it.
        await plm.Link(target, await plm.Object("Операция", "001"), "Операции технологии");
        int checkout = (await Post(user, "/api/checkouts/create", new { objectId = target, description = "technologies" })).Body.GetProperty("id").GetInt32();

        // The filter built with plm.Name("*") matches only the objects this PlmData created, which
        // is why exactly two technologies are expected.
        JsonElement all = (await Post(user, "/api/technologies/get-all", new { filterName = plm.Name("*") })).Body;
        // The template id goes in the body and the target in the path; the call runs in the
        // target's checkout.
        var filled = await Post(user, $"/api/technologies/{target}/fill-structure-by-template", new { id = template }, checkout);
        JsonElement linked = (await Post(user, "/api/technologies/get-by-id", new { id = target }, checkout)).Body;
        JsonElement operations = (await Post(user, $"/api/technologies/{target}/get-all-operations", new { }, checkout)).Body;
        var unlinked = await Post(user, $"/api/technologies/{target}/unlink-from-template", new { deleteObjects = true }, checkout);
        JsonElement after = (await Post(user, "/api/technologies/get-by-id", new { id = target }, checkout)).Body;

        Assert.Equal((int)TechTemplatedType.Template, all.EnumerateArray().Single(item => item.GetProperty("id").GetInt32() == template).GetProperty("templatedType").GetInt32());
        Assert.Equal(2, all.GetArrayLength());
        Assert.Equal(200, filled.Status);
        // The target's own operation holds the first place, so the two operations taken from the
        // template get orders 2 and 3.
        Assert.Equal([2, 3], filled.Body.GetProperty("links").EnumerateArray().Select(link => link.GetProperty("order").GetInt32()));
        Assert.Equal([template], linked.GetProperty("connectedTechnologies").EnumerateArray().Select(item => item.GetInt32()));
        Assert.Equal(plm.Name("001"), Names(operations).First());
        // Three operations: the target's own one followed by the two from the template, with the
        // target's own listed first.
        Assert.Equal(3, operations.GetArrayLength());
        Assert.Equal(200, unlinked.Status);
        // Unlinking with deleteObjects set reports each object it handled with wasDelete true.
        Assert.All(unlinked.Body.EnumerateArray(), item => Assert.True(item.GetProperty("wasDelete").GetBoolean()));
        Assert.Empty(after.GetProperty("connectedTechnologies").EnumerateArray());
        // After unlinking, only the target's original operation is left, so the template's
        // operations were removed, not just detached.
        Assert.Equal([plm.Name("001")], Names((await Post(user, $"/api/technologies/{target}/get-all-operations", new { }, checkout)).Body));
    }

    [Fact]
    public async Task OperationsTemplatedPartsAndRenumbering()
    {
        HttpClient user = await fixture.Server.ClientFor("ivanov");
        var plm = await PlmData.Create(fixture, "technologies");
        // The second operation sits under a workshop linked to the technology rather than on the
        // technology itself.
        int technology = await plm.Object("Технология", "TP"), workshop = await plm.Object("Цех", "W");
        await plm.Link(technology, await plm.Object("Операция", "005"), "Операции технологии");
        await plm.Link(technology, workshop, "Цеха технологии");
        await plm.Link(workshop, await plm.Object("Операция", "010"), "Операции технологии");
        int assembly = await plm.Object("Сборочная единица", "ASM");
        await plm.Link(technology, assembly, "Технология изделия");
        int first = await plm.Link(assembly, await plm.Object("Деталь", "P1"), "Состоит из ...");
        int second = await plm.Link(assembly, await plm.Object("Деталь", "P2"), "Состоит из ...");
        int prototype = await plm.Object("Технология", "PROTO"), variant = await plm.Object("Технология", "VAR");
        await plm.Link(prototype, variant, "Варианты технологии");
        int checkout = (await Post(user, "/api/checkouts/create", new { objectId = technology, description = "technologies" })).Body.GetProperty("id").GetInt32();

        // Read without a checkout, operations come both from the technology and from its workshop,
        // in that order.
        JsonElement operations = (await Post(user, $"/api/technologies/{technology}/get-all-operations", new { })).Body;
        // A prototype with one variant; get-templated-parts on the variant lists the prototype
        // first and then the variant.
        JsonElement parts = (await Post(user, $"/api/technologies/{variant}/get-templated-parts", new { })).Body;
        // Renumbering takes an array of numerator entries and runs inside the technology's
        // checkout.
        var renumbered = await Post(user, $"/api/technologies/{technology}/renumerate-children-by-types", new[] { new { numeratorId = 1 } }, checkout);

        Assert.Equal([plm.Name("005"), plm.Name("010")], Names(operations));
        Assert.Equal([prototype, variant], parts.EnumerateArray().Select(item => item.GetProperty("id").GetInt32()));
        Assert.Equal((int)TechTemplatedType.BaseTechnology, parts[1].GetProperty("templatedType").GetInt32());
        Assert.Equal(200, renumbered.Status);
        // Renumbering wrote positions 1 and 2 into the "Позиция" attribute of the assembly's two
        // part links, in the order the links were made.
        foreach (var (link, position) in new[] { (first, "1"), (second, "2") })
        {
            // The link attributes are read directly from the PLM client rather than through the
            // server.
            var attributes = await plm.Client.ObjectInfo.GetLinkAttributes2Async(link, 0, default);
            Assert.Equal(position, attributes.Single(item => item.Name == "Позиция").Value);
        }
    }

    [Fact]
    public async Task TechnologyRequestsAreRefused()
    {
        HttpClient user = await fixture.Server.ClientFor("ivanov");
        var plm = await PlmData.Create(fixture, "technologies");
        int part = await plm.Object("Деталь", "PART"), technology = await plm.Object("Технология", "TP"), other = await plm.Object("Технология", "TP2");

        // Asking for a part as a technology is a bad request (400), while a zero id is not found
        // (404).
        Assert.Equal(400, (await Post(user, "/api/technologies/get-by-id", new { id = part })).Status);
        Assert.Equal(400, (await Post(user, $"/api/technologies/{part}/get-templated-parts", new { })).Status);
        Assert.Equal(404, (await Post(user, "/api/technologies/get-by-id", new { id = 0 })).Status);
        // Unlinking a part, or a technology that was never filled from a template, is refused with
        // 422.
        Assert.Equal(422, (await Post(user, $"/api/technologies/{part}/unlink-from-template", new { deleteObjects = false })).Status);
        Assert.Equal(422, (await Post(user, $"/api/technologies/{technology}/unlink-from-template", new { deleteObjects = false })).Status);
        // Filling from a plain technology that is not a template is refused with 422 and a
        // non-empty detail.
        var (status, body) = await Post(user, $"/api/technologies/{technology}/fill-structure-by-template", new { id = other });
        Assert.Equal(422, status);
        Assert.NotEqual("", body.GetProperty("detail").GetString());
        // Filling a technology from itself is refused with 422 too.
        Assert.Equal(422, (await Post(user, $"/api/technologies/{technology}/fill-structure-by-template", new { id = technology })).Status);
        // An unknown technology id in the path gives 404, with an empty numerator array as the
        // body.
        Assert.Equal(404, (await Post(user, $"/api/technologies/{int.MaxValue}/renumerate-children-by-types", Array.Empty<object>())).Status);
    }
}
