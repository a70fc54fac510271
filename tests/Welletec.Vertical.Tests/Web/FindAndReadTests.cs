/*
 * Builds a small structure in the PLM and checks that the object endpoints find and read it:
 * search by type, linked objects, locations, attributes, documents, parents and verification. A
 * second test checks the exists endpoint's answers for a free name, a taken name and an unknown
 * type. A third test sends ids that match nothing, and links without a location, and expects
 * refusals. Read posts a body and requires OK before it returns the parsed JSON.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Welletec.Vertical.Loodsman;
using Xunit;

namespace Welletec.Vertical.Tests.Web;

/// <summary>
/// Finding and reading objects of an assembly made in the PLM: two parts, one with its material and one
/// without (the model's verification script of a part asks for it), a part bound to a reference-data location
/// and a document.
/// </summary>
[Collection(nameof(ModelServer))]
public class FindAndReadTests(ModelServer fixture)
{
    /// <summary>
    /// Type ids used as filters in requests, one for the assembly type and one for the part type.
    /// </summary>
    private const int Assembly = 104, Part = 103;

    [Fact]
    public async Task ObjectsOfAStructureAreFoundAndRead()
    {
        // Every request here is made as ivanov, which is also the author the creation-action
        // assertions expect.
        HttpClient user = await fixture.Server.ClientFor("ivanov");
        var plm = await PlmData.Create(fixture, "find");
        int assembly = await plm.Object("Сборочная единица", "ASM", "Узел");
        int first = await plm.Object("Деталь", "P1"), second = await plm.Object("Деталь", "P2");
        string location = "std-parts/bolts/" + plm.Name("M8");
        int located = await plm.Located("Деталь", location), document = await plm.Object("Документ", "ASM СБ");
        // Only the first part gets a material, so verification is expected to flag the second part
        // alone.
        await plm.Client.EditObject.UpAttrValueByIdAsync(new UpAttrValueByIdInputDto { IdVersion = first, AttrName = "Материал", AttrValue = "Сталь 20" }, default);
        int firstLink = await plm.Link(assembly, first, "Состоит из ...");
        int secondLink = await plm.Link(assembly, second, "Состоит из ...");
        // The link from the assembly to the located part is the one find-all-polynom-locations
        // reads back.
        int locatedLink = await plm.Link(assembly, located, "Состоит из ...");
        await plm.Link(assembly, document, "Документация");

        // All reads are made first and all assertions come after, each through Read, so any non-OK
        // status fails here.
        JsonElement byTypes = await Read(user, "/api/objects/find-objects-by-types", new { ids = new[] { Assembly } });
        JsonElement linked = await Read(user, "/api/objects/find-linked-objects", new { objectsIds = new[] { assembly }, linkDirection = 1, linksTypesNames = new[] { "Состоит из ..." }, linkedObjectsTypesNames = new[] { "Изделие" } });
        JsonElement same = await Read(user, "/api/objects/find-linked-same-objects", new { objectsIds = new[] { first, second }, linkType = "Состоит из ...", reverseDirection = true });
        JsonElement locations = await Read(user, "/api/objects/find-all-polynom-locations", new { ids = new[] { locatedLink } });
        JsonElement byId = await Read(user, "/api/objects/get-by-id", new { id = first });
        JsonElement attributes = await Read(user, "/api/objects/find-attributes", new { rootObjectIds = new[] { assembly }, objectTypesIds = new[] { Part }, attributeNames = new[] { "Материал" } });
        JsonElement info = await Read(user, $"/api/objects/{assembly}/get-info", new { });
        JsonElement documents = await Read(user, $"/api/objects/{assembly}/get-documents", new { });
        JsonElement links = await Read(user, $"/api/objects/{assembly}/get-linked-objects", new { linksTypes = new[] { "Состоит из ...", "Документация" }, objectsTypes = new[] { "Деталь" } });
        JsonElement parents = await Read(user, $"/api/objects/{second}/get-parents", new { });
        JsonElement verified = await Read(user, $"/api/objects/{assembly}/verify", new { model = new { sourceObject = new { id = assembly }, items = new[] { new { sourceObject = new { id = first }, link = new { id = firstLink } }, new { sourceObject = new { id = second }, link = new { id = secondLink } } } } });
        // Same check as above, but the second part is nested under the first, to show a nested
        // item's link is also resolved.
        JsonElement nested = await Read(user, $"/api/objects/{assembly}/verify", new { model = new { sourceObject = new { id = assembly }, items = new[] { new { sourceObject = new { id = first }, link = new { id = firstLink }, items = new[] { new { sourceObject = new { id = second }, link = new { id = secondLink } } } } } } });

        // Other tests also make assemblies, so the result must contain exactly one item with this
        // assembly's id, not just one item.
        JsonElement found = Assert.Single(byTypes.EnumerateArray(), item => item.GetProperty("id").GetInt32() == assembly);
        Assert.Equal("ivanov", found.GetProperty("creationAction").GetProperty("authorName").GetString());
        // Linked objects are expected in the order the links were made.
        Assert.Equal([first, second, located], Assert.Single(linked.EnumerateArray()).GetProperty("linkedObjectInfo").EnumerateArray().Select(item => item.GetProperty("sourceObject").GetProperty("id").GetInt32()));
        Assert.Equal(assembly, Assert.Single(same.EnumerateArray()).GetProperty("id").GetInt32());
        // The location string stored on the located part comes back unchanged for its link.
        Assert.Equal([location], locations.EnumerateArray().Select(item => item.GetString()));
        Assert.Equal(plm.Name("P1"), byId.GetProperty("sourceObject").GetProperty("name").GetString());
        // Only the first part's entry is checked, and its first attribute must hold the material
        // set above.
        Assert.Equal("Сталь 20", Assert.Single(attributes.EnumerateArray(), item => item.GetProperty("objectId").GetInt32() == first).GetProperty("attributes")[0].GetProperty("value").GetString());
        Assert.Equal("ivanov", info.GetProperty("creationAction").GetProperty("authorName").GetString());
        Assert.Equal(document, Assert.Single(documents.EnumerateArray()).GetProperty("sourceObject").GetProperty("id").GetInt32());
        // "Документация" is asked for but only part types are allowed, so the document is left out
        // and only the three parts remain.
        Assert.Equal([first, second, located], links.EnumerateArray().Select(item => item.GetProperty("objectId2").GetInt32()));
        Assert.Equal(assembly, Assert.Single(parents.EnumerateArray()).GetProperty("sourceObject").GetProperty("id").GetInt32());
        JsonElement failed = Assert.Single(verified.EnumerateArray());
        Assert.Equal(second, failed.GetProperty("sourceObject").GetProperty("id").GetInt32());
        Assert.Equal("Не задан материал", Assert.Single(failed.GetProperty("messages").EnumerateArray()).GetProperty("text").GetString());
        // A nested item's link is found too: the failing child is reported under its parent item.
        JsonElement parent = Assert.Single(nested.EnumerateArray());
        // The parent is the first part, and its single child item is the second.
        Assert.Equal((first, second), (parent.GetProperty("sourceObject").GetProperty("id").GetInt32(), Assert.Single(parent.GetProperty("items").EnumerateArray()).GetProperty("sourceObject").GetProperty("id").GetInt32()));
    }

    [Fact]
    public async Task ExistsAsksForAKnownTypeAndAFreeName()
    {
        HttpClient user = await fixture.Server.ClientFor("ivanov");
        var plm = await PlmData.Create(fixture, "find");
        await plm.Object("Деталь", "P1");

        HttpResponseMessage free = await user.PostAsJsonAsync("/api/objects/exists", new { typeId = Part, name = plm.Name("P2") });
        HttpResponseMessage taken = await user.PostAsJsonAsync("/api/objects/exists", new { typeId = Part, name = plm.Name("P1") });
        // 999 is used as a type id that no type has, so TypeId is the field reported.
        HttpResponseMessage unknown = await user.PostAsJsonAsync("/api/objects/exists", new { typeId = 999, name = plm.Name("P3") });

        Assert.Equal(HttpStatusCode.NoContent, free.StatusCode);
        Assert.True((await taken.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("errors").TryGetProperty("Name", out _));
        Assert.True((await unknown.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("errors").TryGetProperty("TypeId", out _));
    }

    [Fact]
    public async Task UnknownObjectsAndBrokenLinkChainsAreRefused()
    {
        HttpClient user = await fixture.Server.ClientFor("ivanov");
        var plm = await PlmData.Create(fixture, "find");
        int assembly = await plm.Object("Сборочная единица", "ASM");
        int first = await plm.Link(assembly, await plm.Object("Деталь", "P1"), "Состоит из ...");
        int second = await plm.Link(assembly, await plm.Object("Деталь", "P2"), "Состоит из ...");

        // int.MaxValue is used as an id that no object has; each endpoint is expected to answer
        // NotFound.
        Assert.Equal(HttpStatusCode.NotFound, (await user.PostAsJsonAsync("/api/objects/get-by-id", new { id = int.MaxValue })).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await user.PostAsJsonAsync($"/api/objects/{int.MaxValue}/get-info", new { })).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await user.PostAsJsonAsync("/api/objects/find-linked-objects", new { objectsIds = new[] { int.MaxValue }, linkDirection = 1, linksTypesNames = new string[0], linkedObjectsTypesNames = new string[0] })).StatusCode);
        // One valid root id beside one unknown id still makes the whole request NotFound.
        Assert.Equal(HttpStatusCode.NotFound, (await user.PostAsJsonAsync("/api/objects/find-attributes", new { rootObjectIds = new[] { assembly, int.MaxValue }, attributeNames = new[] { "Материал" } })).StatusCode);
        // Neither link leads to a located part, so the locations request is refused as
        // unprocessable.
        Assert.Equal(HttpStatusCode.UnprocessableEntity, (await user.PostAsJsonAsync("/api/objects/find-all-polynom-locations", new { ids = new[] { first, second } })).StatusCode);
    }

    /// <summary>
    /// Asserts OK before parsing, so a failing call shows up as a status mismatch instead of a JSON
    /// error.
    /// </summary>
    private static async Task<JsonElement> Read(HttpClient user, string path, object body)
    {
        HttpResponseMessage response = await user.PostAsJsonAsync(path, body);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadFromJsonAsync<JsonElement>();
    }
}
