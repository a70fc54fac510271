/*
 * Reads the client's objects tree at /api/client/objects-tree over small structures built in the
 * PLM through PlmData. The first test restores settings, presentation models and tree
 * configurations, then builds a technology with two operations and a step. It checks get-tree,
 * get-tree-by-structure, get-child-items and get-item against that structure, taking the column
 * keys from the restored global settings. Other tests cover a root outside the presentation model,
 * a cyclic link that stops the tree, and refused requests. PlmData remembers each created object's
 * type and name, because links are made by type, name and version rather than by id.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Welletec.Vertical.Core;
using Welletec.Vertical.Loodsman;
using Xunit;

namespace Welletec.Vertical.Tests.Web;

/// <summary>
/// The client's objects tree over a technology made in the PLM, with the presentation model and the tree
/// configuration that the restore actions store.
/// </summary>
[Collection(nameof(ModelServer))]
public class ObjectsTreeTests(ModelServer fixture)
{
    /// <summary>
    /// Restore actions run as admin before the tree is read.
    /// </summary>
    private static readonly Guid RestoreSettingsId = Guid.Parse("d0f1c2a9-6e54-4f39-a9e1-274a98472d4d");
    private static readonly Guid RestorePresentationModelsId = Guid.Parse("A27B1F0C-9D23-4B41-B0AB-1F6F1E6D7C92");
    private static readonly Guid RestoreTreeConfigurationsId = Guid.Parse("7f3c1c4e-8b7c-4a1e-9d57-2e32c8f0ac91");

    [Fact]
    public async Task TreeFollowsThePresentationModelAndTheTreeConfiguration()
    {
        HttpClient admin = await fixture.Server.ClientFor("admin");
        foreach (Guid action in new[] { RestoreSettingsId, RestorePresentationModelsId, RestoreTreeConfigurationsId })
        {
            Assert.Equal(TechProcessState.Succeed, await ModelServer.RunAction(admin, action));
        }

        HttpClient user = await fixture.Server.ClientFor("ivanov");
        // The column keys come from the first tree configuration in the restored settings, so the
        // column cells asserted below follow that configuration.
        JsonElement settings = JsonDocument.Parse(await (await user.PostAsJsonAsync("/api/configuration/global/settings/get-all", new { })).Content.ReadAsStringAsync()).RootElement;
        string[] columns = settings.GetProperty("treeConfigurations")[0].GetProperty("columns").EnumerateArray().Select(item => item.GetProperty("key").GetString()).ToArray();
        var plm = await PlmData.Create(fixture, "tree");
        int technology = await plm.Object("Технология", "TP", "Техпроцесс");
        int first = await plm.Object("Операция", "005", "Токарная"), second = await plm.Object("Операция", "010", "Фрезерная");
        int step = await plm.Object("Переход", "005.01");
        // Link returns the new link's id, which get-tree-by-structure, get-item and the child
        // order assertion use.
        int firstLink = await plm.Link(technology, first, "Операции технологии"), secondLink = await plm.Link(technology, second, "Операции технологии");
        await plm.Link(first, step, "Переходы операции");

        JsonElement tree = await Read(user, "get-tree", new { columns, rootObjectId = technology, presentationModelName = "TechnologyTree" });
        // Only the second operation's link is named for expansion. The test expects every top item
        // to have no children here, including the first operation, whose step appears in the plain
        // get-tree.
        JsonElement byStructure = await Read(user, "get-tree-by-structure", new { columns, rootObjectId = technology, presentationModelName = "TechnologyTree", expandItems = new { children = new[] { new { linkId = secondLink } } } });
        // The "[106]" filter passed here is the same value the first tree item reports as its
        // filter.
        JsonElement children = await Read(user, "get-child-items", new { columns, parentObjectId = technology, filter = "[106]" });
        JsonElement item = await Read(user, "get-item", new { columns, linkId = secondLink });

        Assert.Equal([plm.Name("005"), plm.Name("010")], tree.GetProperty("items").EnumerateArray().Select(Name));
        JsonElement firstItem = tree.GetProperty("items")[0];
        Assert.Equal("[106]", firstItem.GetProperty("filter").GetString());
        Assert.Equal([plm.Name("005"), "Токарная", "", "1", "1"], firstItem.GetProperty("columns").EnumerateArray().Select(cell => cell.GetString()));
        // The step linked under the first operation appears as its only child in the full tree.
        Assert.Equal(plm.Name("005.01"), Name(Assert.Single(firstItem.GetProperty("items").EnumerateArray())));
        Assert.All(byStructure.GetProperty("items").EnumerateArray(), child => Assert.Empty(child.GetProperty("items").EnumerateArray()));
        // Child items come back in the order their links were made.
        Assert.Equal([firstLink, secondLink], children.EnumerateArray().Select(child => child.GetProperty("link").GetProperty("id").GetInt32()));
        Assert.Equal("Фрезерная", item.GetProperty("columns")[1].GetString());
    }

    [Fact]
    public async Task RootOutsideTheModelsFirstTypesGetsABareTree()
    {
        HttpClient admin = await fixture.Server.ClientFor("admin");
        Assert.Equal(TechProcessState.Succeed, await ModelServer.RunAction(admin, RestorePresentationModelsId));
        HttpClient user = await fixture.Server.ClientFor("ivanov");
        var plm = await PlmData.Create(fixture, "tree");
        int part = await plm.Object("Деталь", "PART");
        await plm.Link(part, await plm.Object("Технология", "TP"), "Технология изделия");

        // Without a presentation model, the part's tree shows the linked technology.
        JsonElement full = await Read(user, "get-tree", new { columns = new[] { "0:KeyAttribute" }, rootObjectId = part });
        JsonElement modelled = await Read(user, "get-tree", new { columns = new[] { "0:KeyAttribute" }, rootObjectId = part, presentationModelName = "TechnologyTree" });

        Assert.Equal(plm.Name("TP"), Name(Assert.Single(full.GetProperty("items").EnumerateArray())));
        // Under TechnologyTree, a part root is expected to give no items at all.
        Assert.Empty(modelled.GetProperty("items").EnumerateArray());

        // Links that lead back to an object already on the path end there.
        int assembly = await plm.Object("Сборочная единица", "ASM"), unit = await plm.Object("Сборочная единица", "UNIT");
        await plm.Link(assembly, unit, "Состоит из ...");
        await plm.Link(unit, assembly, "Состоит из ...");
        // ASM and UNIT link to each other, so the tree runs ASM, UNIT, ASM and stops at the
        // repeated ASM with no children.
        JsonElement cyclic = Assert.Single((await Read(user, "get-tree", new { columns = new[] { "0:KeyAttribute" }, rootObjectId = assembly })).GetProperty("items").EnumerateArray());
        JsonElement back = Assert.Single(cyclic.GetProperty("items").EnumerateArray());
        Assert.Equal((plm.Name("UNIT"), plm.Name("ASM")), (Name(cyclic), Name(back)));
        Assert.Empty(back.GetProperty("items").EnumerateArray());
    }

    [Fact]
    public async Task TreeRequestsAreRefused()
    {
        HttpClient user = await fixture.Server.ClientFor("ivanov");
        var plm = await PlmData.Create(fixture, "tree");
        int assembly = await plm.Object("Сборочная единица", "ASM");
        int part = await plm.Object("Деталь", "PART");
        int link = await plm.Link(assembly, part, "Состоит из ...");
        string[] columns = ["0:KeyAttribute"];

        // An empty column list is refused with 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await Post(user, "get-item", new { columns = new string[0], objectId = assembly })).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await Post(user, "get-item", new { columns, objectId = int.MaxValue })).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await Post(user, "get-item", new { columns, linkId = int.MaxValue })).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await Post(user, "get-child-items", new { columns, parentObjectId = int.MaxValue })).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await Post(user, "get-tree", new { columns, rootObjectId = int.MaxValue })).StatusCode);
        // The nested expansion names link id 1 under the real link; the test expects a 500 with
        // the detail checked below.
        HttpResponseMessage leaf = await Post(user, "get-tree-by-structure", new { columns, rootObjectId = assembly, expandItems = new { children = new[] { new { linkId = link, children = new[] { new { linkId = 1 } } } } } });
        Assert.Equal(HttpStatusCode.InternalServerError, leaf.StatusCode);
        Assert.Equal("The link was not found.", (await leaf.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("detail").GetString());
    }

    /// <summary>
    /// The item's source object name is its key attribute, which PlmData builds as prefix, dash and
    /// name.
    /// </summary>
    private static string Name(JsonElement item) => item.GetProperty("sourceObject").GetProperty("name").GetString();

    private static Task<HttpResponseMessage> Post(HttpClient user, string method, object body) =>
        user.PostAsJsonAsync("/api/client/objects-tree/" + method, body);

    /// <summary>
    /// Fails unless the reply is 200, then parses the whole body.
    /// </summary>
    private static async Task<JsonElement> Read(HttpClient user, string method, object body)
    {
        HttpResponseMessage response = await Post(user, method, body);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadFromJsonAsync<JsonElement>();
    }
}

/// <summary>
/// Objects and links made straight in the stand-in's PLM, as a user, with names unique to one test.
/// </summary>
internal sealed class PlmData(LoodsmanClient plm, string prefix)
{
    /// <summary>
    /// Maps each object id made here to its type and key name. Link needs both, because UpLinkAsync
    /// names its parent and child by type and product rather than by id.
    /// </summary>
    private readonly Dictionary<int, (string Type, string Name)> _Objects = new();

    /// <summary>
    /// The prefix is the job name plus the first 8 hex digits of a new GUID. For example,
    /// "tree-1a2b3c4d" turns Name("005") into "tree-1a2b3c4d-005".
    /// </summary>
    public static async Task<PlmData> Create(ModelServer fixture, string job) =>
        new(await fixture.StandIn.Plm("ivanov"), $"{job}-{Guid.NewGuid().ToString("N")[..8]}");

    public LoodsmanClient Client => plm;

    public string Name(string name) => $"{prefix}-{name}";

    /// <summary>
    /// The object's key attribute is the prefixed name; a title, when given, is written to its
    /// Наименование attribute.
    /// </summary>
    public async Task<int> Object(string type, string name, string title = null)
    {
        int id = await plm.EditObject.NewObjectAsync(new NewObjectInputDto { TypeName = type, KeyAttribute = Name(name) }, default);
        _Objects[id] = (type, Name(name));
        if (title != null)
        {
            await plm.EditObject.UpAttrValueByIdAsync(new UpAttrValueByIdInputDto { IdVersion = id, AttrName = "Наименование", AttrValue = title }, default);
        }

        return id;
    }

    /// <summary>
    /// Records the location as the object's name, so Link addresses this object's product by its
    /// location.
    /// </summary>
    public async Task<int> Located(string type, string location)
    {
        int id = await plm.EditObject.CreateBoObjectAsync(new CreateBoObjectInputDto { Type = type, Location = location }, default);
        _Objects[id] = (type, location);
        return id;
    }

    /// <summary>
    /// Both ids must have been created through this instance, or the dictionary lookup throws
    /// KeyNotFoundException. Both sides are addressed at version 1.
    /// </summary>
    public Task<int> Link(int parent, int child, string linkType) => plm.EditObject.UpLinkAsync(new UpLinkInputDto
    {
        ParentType = _Objects[parent].Type, ParentProduct = _Objects[parent].Name, ParentVersion = "1",
        ChildType = _Objects[child].Type, ChildProduct = _Objects[child].Name, ChildVersion = "1", LinkType = linkType,
    }, default);
}
