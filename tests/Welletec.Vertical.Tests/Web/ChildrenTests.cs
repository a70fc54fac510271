using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace Welletec.Vertical.Tests.Web;

/// <summary>
/// Children and structure of an object (create, copy, move, bind, renumber, gathering), read back through get-all.
/// Seed 500 is an assembly (type 104), 540 a part bound to the reference-data location std-parts/bolts/m10x40.
/// </summary>
[Collection(nameof(ModelServer))]
public class ChildrenTests(ModelServer fixture)
{
    /// <summary>
    /// Type ids sent as typeId when a child is created.
    /// </summary>
    private const int Assembly = 104, Part = 103, Technology = 105, Operation = 106, Tool = 108;

    /// <summary>
    /// Link type ids sent as linkTypeId. The default is Consists.
    /// </summary>
    private const int Consists = 200, ProductTechnology = 201, Operations = 202, Tools = 204;

    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own eight hex characters.
    /// Create appends them, turning "H29-A" into, for example, "H29-A-1a2b3c4d", so repeated runs
    /// against the shared seed do not collide on names.
    /// </summary>
    private readonly string _Unique = Guid.NewGuid().ToString("N")[..8];

    [Fact]
    public async Task ChildrenAreCreatedCopiedMovedBoundAndRenumbered()
    {
        HttpClient user = await fixture.Server.ClientFor("ivanov");
        // Create returns the new link. Its objectId2 is the child object, and its id is the link
        // itself.
        int first = (await Create(user, 500, Assembly, "H29-ASM1")).GetProperty("objectId2").GetInt32();
        int second = (await Create(user, 500, Assembly, "H29-ASM2")).GetProperty("objectId2").GetInt32();
        JsonElement a = await Create(user, first, Part, "H29-A"), b = await Create(user, first, Part, "H29-B"), c = await Create(user, first, Part, "H29-C");

        // Passing B's link id as targetLinkId places D before B, as the order A, D, B asserted
        // below shows.
        await Create(user, first, Part, "H29-D", b.GetProperty("id").GetInt32());
        // Copies A under the second assembly. The copy's name starts with A's name followed by " -
        // ".
        await Post(user, $"/api/objects/{second}/children/create-copy", new { objects = new[] { new { linkId = Link(a), objectId = a.GetProperty("objectId2").GetInt32() } } });
        // Moves C's link under the second assembly, with seed 500 as the context object. C no
        // longer appears among the first assembly's children.
        await Post(user, $"/api/objects/{second}/children/add-moving", new { objects = new[] { new { linkId = Link(c) } } }, new { objectId = 500 });
        // Binds seed object 540 under the second assembly with the Consists link type.
        await Post(user, $"/api/objects/{second}/children/add-polynom-binded", new { linkTypeId = Consists, objects = new[] { new { id = 540 } } });
        await Post(user, $"/api/objects/{second}/children/renumerate", new { numeratorId = 1 });

        List<JsonElement> firstChildren = await Children(user, first), secondChildren = await Children(user, second);
        // First holds A, D and B in that order, since C was moved away, and its order values run 1
        // to 3.
        Assert.Equal([$"H29-A-{_Unique}", $"H29-D-{_Unique}", $"H29-B-{_Unique}"], firstChildren.Select(Name));
        Assert.Equal([1, 2, 3], firstChildren.Select(item => item.GetProperty("order").GetInt32()));
        Assert.StartsWith($"H29-A-{_Unique} - ", Name(secondChildren[0]));
        Assert.Equal([$"H29-C-{_Unique}", "std-parts/bolts/m10x40"], secondChildren.Skip(1).Select(Name));
        // The bound child keeps its reference-data location as externalId.
        Assert.Equal("std-parts/bolts/m10x40", secondChildren[2].GetProperty("sourceObject").GetProperty("externalId").GetString());
        // Every child of the second assembly, whether copied, moved or bound, is linked from that
        // assembly as objectId1.
        Assert.All(secondChildren, item => Assert.Equal(second, item.GetProperty("link").GetProperty("objectId1").GetInt32()));
        Assert.Equal(["1", "2", "3"], await Positions(secondChildren));
        Assert.Equal(["1", "2", "3"], await Positions(firstChildren));
    }

    [Fact]
    public async Task GatheringLinksTheSourceChildToTheOperation()
    {
        HttpClient user = await fixture.Server.ClientFor("ivanov");
        int part = (await Create(user, 500, Part, "H29-PART")).GetProperty("objectId2").GetInt32();
        // Builds a chain: part, then technology through ProductTechnology, then two operations
        // through Operations. A tool hangs under the first operation through Tools.
        int technology = (await Create(user, part, Technology, "H29-TP", linkType: ProductTechnology)).GetProperty("objectId2").GetInt32();
        int first = (await Create(user, technology, Operation, "H29-OP1", linkType: Operations)).GetProperty("objectId2").GetInt32();
        int second = (await Create(user, technology, Operation, "H29-OP2", linkType: Operations)).GetProperty("objectId2").GetInt32();
        JsonElement tool = await Create(user, first, Tool, "H29-TOOL", linkType: Tools);
        var context = new { objectId = technology };

        // Gathers the tool's link from the first operation onto the second, with action 0, no
        // attribute names and an empty target path. The technology is the context object.
        HttpResponseMessage response = await Post(user, $"/api/objects/{second}/children/add-gathering",
            new { linkTypeId = Tools, gatheringAction = 0, attributesNames = new string[0], targetGatheringPath = new int[0], sourceLinks = new[] { new { linkId = Link(tool) } } }, context);

        JsonElement added = Assert.Single(await response.Content.ReadFromJsonAsync<List<JsonElement>>());
        JsonElement child = Assert.Single(await Children(user, second));
        Assert.Equal(added.GetProperty("linkId").GetInt32(), child.GetProperty("link").GetProperty("id").GetInt32());
        // The child's source object is the tool object itself, and its link id matches the one the
        // response returned.
        Assert.Equal(tool.GetProperty("objectId2").GetInt32(), child.GetProperty("sourceObject").GetProperty("id").GetInt32());
    }

    [Fact]
    public async Task RequestsOutsideTheModelOrTheProjectAreRefused()
    {
        HttpClient user = await fixture.Server.ClientFor("ivanov");
        int parent = (await Create(user, 500, Assembly, "H29-REF")).GetProperty("objectId2").GetInt32();
        JsonElement child = await Create(user, parent, Part, "H29-REF-A");

        // No object is expected to carry id 99999999, so get-all answers 404.
        Assert.Equal(HttpStatusCode.NotFound, (await Post(user, "/api/objects/99999999/children/get-all", new { })).StatusCode);
        // Two creates answer 400: a Technology under an assembly through Consists, and a second
        // child with the same name as the existing one.
        Assert.Equal(HttpStatusCode.BadRequest, (await Post(user, $"/api/objects/{parent}/children/create", new { typeId = Technology, name = $"H29-REF-T-{_Unique}", linkTypeId = Consists })).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await Post(user, $"/api/objects/{parent}/children/create", new { typeId = Part, name = $"H29-REF-A-{_Unique}", linkTypeId = Consists })).StatusCode);
        // Renumbering with numerator 42 answers 404, while renumbering a childless part without a
        // numerator answers 204.
        Assert.Equal(HttpStatusCode.NotFound, (await Post(user, $"/api/objects/{parent}/children/renumerate", new { numeratorId = 42 })).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await Post(user, $"/api/objects/{child.GetProperty("objectId2").GetInt32()}/children/renumerate", new { })).StatusCode);
        // Gathering with action 7 is refused with 422.
        Assert.Equal(HttpStatusCode.UnprocessableEntity, (await Post(user, $"/api/objects/{parent}/children/add-gathering",
            new { linkTypeId = Consists, gatheringAction = 7, attributesNames = new string[0], targetGatheringPath = new int[0], sourceLinks = new[] { new { linkId = Link(child) } } }, new { objectId = 500 })).StatusCode);

        // Moving a link that the context object does not reach, copying a link under another object id, binding an
        // object with a link type the model lacks between the two types: nothing changes.
        JsonElement moved = Assert.Single(await (await Post(user, $"/api/objects/{parent}/children/add-moving", new { objects = new[] { new { linkId = 600 } } })).Content.ReadFromJsonAsync<List<JsonElement>>());
        // The move still answers one entry, and its link is null.
        Assert.Equal(JsonValueKind.Null, moved.GetProperty("link").ValueKind);
        JsonElement copied = Assert.Single(await (await Post(user, $"/api/objects/{parent}/children/create-copy", new { objects = new[] { new { linkId = Link(child), objectId = 500 } } })).Content.ReadFromJsonAsync<List<JsonElement>>());
        // The copy entry carries at least one error message.
        Assert.NotEmpty(copied.GetProperty("errorsMessages").EnumerateArray());
        // Binding both objects through ProductTechnology answers an empty list.
        Assert.Empty(await (await Post(user, $"/api/objects/{parent}/children/add-polynom-binded", new { linkTypeId = ProductTechnology, objects = new[] { new { id = 540 }, new { id = 99999999 } } })).Content.ReadFromJsonAsync<List<JsonElement>>());
        // After all these calls, the parent still holds only its original child link.
        Assert.Equal([Link(child)], (await Children(user, parent)).Select(item => item.GetProperty("link").GetProperty("id").GetInt32()));
    }

    /// <summary>
    /// Appends the per-test suffix to the name, sends targetLinkId as null when none is given, and
    /// fails the test unless the answer is 200. Returns the created link's JSON.
    /// </summary>
    private async Task<JsonElement> Create(HttpClient user, int parent, int type, string name, int? targetLinkId = null, int linkType = Consists)
    {
        HttpResponseMessage response = await Post(user, $"/api/objects/{parent}/children/create", new { typeId = type, name = $"{name}-{_Unique}", linkTypeId = linkType, targetLinkId });
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadFromJsonAsync<JsonElement>();
    }

    private static async Task<List<JsonElement>> Children(HttpClient user, int parent) =>
        await (await Post(user, $"/api/objects/{parent}/children/get-all", new { })).Content.ReadFromJsonAsync<List<JsonElement>>();

    private async Task<List<string>> Positions(List<JsonElement> children)
    {
        var plm = await fixture.StandIn.Plm("ivanov");
        var result = new List<string>();
        foreach (JsonElement child in children)
        {
            result.Add((await plm.ObjectInfo.GetLinkAttributes2Async(child.GetProperty("link").GetProperty("id").GetInt32(), 0, default)).Single(item => item.Name == "Позиция").Value);
        }

        return result;
    }

    /// <summary>
    /// When a context object is given, it is serialized into the tech-data-context header, for
    /// example {"objectId":500}.
    /// </summary>
    private static Task<HttpResponseMessage> Post(HttpClient user, string path, object body, object context = null)
    {
        var request = new HttpRequestMessage(HttpMethod.Post, path) { Content = JsonContent.Create(body) };
        if (context != null)
        {
            request.Headers.Add("tech-data-context", JsonSerializer.Serialize(context));
        }

        return user.SendAsync(request);
    }

    /// <summary>
    /// Reads the link id from an element returned by create or get-all.
    /// </summary>
    private static int Link(JsonElement link) => link.GetProperty("id").GetInt32();

    /// <summary>
    /// Reads the child's name from its sourceObject.
    /// </summary>
    private static string Name(JsonElement item) => item.GetProperty("sourceObject").GetProperty("name").GetString();
}
