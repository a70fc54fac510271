/*
 * Drives the object endpoints of the server over HTTP as one logged-in user from the shared
 * fixture, checking status codes and JSON bodies. Every request goes through Post, which can
 * attach a technology and checkout context header and wraps the result in an Answer; Create and
 * Read are built on it. Each test makes its own uniquely named objects, so runs do not clash on
 * names in the shared model. Deletions that should succeed first open a checkout, and versioning
 * and connecting a technology first create a technology; both ids travel only in the header.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace Welletec.Vertical.Tests.Web;

/// <summary>
/// Creating, versioning, moving through states, running type functions of, connecting and deleting objects,
/// through the server on the stand-in. Types: 103 Деталь, 104 Сборочная единица, 105 Технология; link type 200.
/// </summary>
[Collection(nameof(ModelServer))]
public class ObjectLifecycleTests(ModelServer fixture)
{
    /// <summary>
    /// Keeps the first 24 characters of name, dash and 32 hex digits, then appends "-7". For "Part"
    /// that is "Part-" plus 19 hex digits plus "-7", 26 characters. The name therefore always ends
    /// in a dash and a number, which the DesignationNumber script relies on. A name of 23 or more
    /// characters would leave no random digits.
    /// </summary>
    private static string Unique(string name) => $"{name}-{Guid.NewGuid():N}"[..24] + "-7";

    /// <summary>
    /// Body holds parsed JSON, or the raw text as a JSON string when the reply is empty or not
    /// JSON, so it is never left unset.
    /// </summary>
    private sealed record Answer(int Status, JsonElement Body);

    /// <summary>
    /// technologyId and checkoutId are optional and independent; either one alone is enough to send
    /// the context header.
    /// </summary>
    private static async Task<Answer> Post(HttpClient client, string path, object body, int? technologyId = null, int? checkoutId = null)
    {
        using var request = new HttpRequestMessage(HttpMethod.Post, path) { Content = JsonContent.Create(body) };
        if (technologyId is not null || checkoutId is not null)
        {
            // A missing id is sent as 0, so the header always carries both objectId and
            // checkoutId.
            request.Headers.Add("tech-data-context", JsonSerializer.Serialize(new { objectId = technologyId ?? 0, checkoutId = checkoutId ?? 0 }));
        }

        HttpResponseMessage response = await client.SendAsync(request);
        string text = await response.Content.ReadAsStringAsync();
        // Bodies are parsed only when they are non-empty and their media type mentions json, which
        // lets a 204 or a plain-text error avoid a parse failure.
        bool json = text.Length > 0 && response.Content.Headers.ContentType?.MediaType?.Contains("json") == true;
        return new Answer((int)response.StatusCode, json ? JsonSerializer.Deserialize<JsonElement>(text) : JsonSerializer.SerializeToElement(text));
    }

    /// <summary>
    /// Fails the calling test unless the server returns 200, so later steps can rely on the
    /// returned id.
    /// </summary>
    private static async Task<int> Create(HttpClient client, int typeId, string name)
    {
        Answer created = await Post(client, "/api/objects/create", new { typeId, name });
        Assert.Equal(200, created.Status);
        return created.Body.GetProperty("id").GetInt32();
    }

    /// <summary>
    /// Used both to read properties and, through its status, to check that an object no longer
    /// exists.
    /// </summary>
    private static async Task<Answer> Read(HttpClient client, int id) => await Post(client, "/api/objects/get-by-id", new { id });

    [Fact]
    public async Task ObjectGoesThroughStatesVersionsFunctionsTechnologyAndDeletion()
    {
        HttpClient user = await fixture.Server.ClientFor("ivanov");
        int assembly = await Create(user, 104, Unique("Asm"));
        int technology = await Create(user, 105, Unique("Tech"));
        int owner = await Create(user, 105, Unique("Owner"));
        int template = await Create(user, 105, Unique("Tpl"));
        // In the reply, objectId2 is the new child and id is the link joining it to the assembly.
        JsonElement child = (await Post(user, $"/api/objects/{assembly}/children/create", new { typeId = 103, name = Unique("Part"), linkTypeId = 200 })).Body;
        int part = child.GetProperty("objectId2").GetInt32(), link = child.GetProperty("id").GetInt32();

        JsonElement states = (await Post(user, $"/api/objects/{part}/states/get-available", new { })).Body;
        // The available states must be exactly 1, 2 and 3, in that order.
        Assert.Equal(new[] { 1, 2, 3 }, states.EnumerateArray().Select(state => state.GetProperty("id").GetInt32()));
        Assert.Equal(204, (await Post(user, $"/api/objects/{part}/states/update", new { id = 2 })).Status);
        Assert.Equal(2, (await Read(user, part)).Body.GetProperty("sourceObject").GetProperty("stateId").GetInt32());

        // Versioning needs the technology context; the link is passed both as a link to carry over
        // and as the parent link.
        JsonElement version = (await Post(user, $"/api/objects/{part}/create-version", new { linksIds = new[] { link }, parentLinkId = link, defaultVersionSegmentIndex = 1 }, technology)).Body;
        int newPart = version.GetProperty("targetObject").GetProperty("id").GetInt32();
        Assert.Equal("2", (await Read(user, newPart)).Body.GetProperty("sourceObject").GetProperty("version").GetString());
        JsonElement children = (await Post(user, $"/api/objects/{assembly}/children/get-all", new { })).Body;
        // The assembly now has exactly one child, the new version, so the link moved off the old
        // part.
        Assert.Equal(newPart, Assert.Single(children.EnumerateArray()).GetProperty("sourceObject").GetProperty("id").GetInt32());

        // Succeeds because the name from Unique ends in "-7".
        Assert.Equal(204, (await Post(user, $"/api/objects/{newPart}/type-functions/execute-by-name", new { functionName = "DesignationNumber" })).Status);

        // The body is the bare template id, not an object.
        JsonElement connected = (await Post(user, $"/api/objects/{owner}/connect-technology", template, technology)).Body;
        JsonElement linked = (await Post(user, $"/api/objects/{owner}/get-linked-objects", new { linksTypes = new[] { "Шаблон технологии" }, objectsTypes = Array.Empty<string>(), objectsStates = Array.Empty<string>() })).Body;
        // The owner has exactly one link of that type, and it is the one connect-technology
        // returned.
        Assert.Equal(connected.GetProperty("id").GetInt32(), Assert.Single(linked.EnumerateArray()).GetProperty("id").GetInt32());

        int checkout = (await Post(user, "/api/checkouts/create", new { objectId = assembly, description = "lifecycle" })).Body.GetProperty("id").GetInt32();
        // Both items run in one call under the checkout. The second names an id that does not
        // exist, so results come back in request order as true, false.
        JsonElement deleted = (await Post(user, "/api/objects/delete-multiple", new object[] { new { objectId = newPart, linkId = link, parentId = assembly }, new { objectId = int.MaxValue } }, checkoutId: checkout)).Body;
        Assert.Equal(new[] { true, false }, deleted.EnumerateArray().Select(item => item.GetProperty("wasDelete").GetBoolean()));
        Assert.Equal(404, (await Read(user, newPart)).Status);
        // Deleting the technology works under a checkout opened for the assembly, a different
        // object.
        JsonElement alone = (await Post(user, $"/api/objects/{technology}/delete", new { }, checkoutId: checkout)).Body;
        Assert.True(alone.GetProperty("wasDelete").GetBoolean());
        Assert.Equal(404, (await Read(user, technology)).Status);
        // An object's own children are no other parents: it is deleted together with them.
        int unit = await Create(user, 104, Unique("Unit"));
        int unitPart = (await Post(user, $"/api/objects/{unit}/children/create", new { typeId = 103, name = Unique("Part"), linkTypeId = 200 })).Body.GetProperty("objectId2").GetInt32();
        Assert.True((await Post(user, $"/api/objects/{unit}/delete", new { }, checkoutId: checkout)).Body.GetProperty("wasDelete").GetBoolean());
        Assert.Equal(404, (await Read(user, unitPart)).Status);
    }

    [Fact]
    public async Task CreationNeedsAKnownTypeANameAndTheRightToCreate()
    {
        HttpClient user = await fixture.Server.ClientFor("ivanov");

        // An unknown type gives 404; an empty name gives 400.
        Assert.Equal(404, (await Post(user, "/api/objects/create", new { typeId = 9999, name = Unique("X") })).Status);
        Assert.Equal(400, (await Post(user, "/api/objects/create", new { typeId = 103, name = "" })).Status);
        // The count is taken before the failing calls so the check at the end is relative and
        // holds even if other tests left checkouts open.
        int openCheckouts = (await Post(user, "/api/checkouts/get-all", new { })).Body.GetArrayLength();
        // The model grants the users' role creation only on Деталь, Сборочная единица and Технология.
        Answer refused = await Post(user, "/api/objects/create", new { typeId = 106, name = Unique("Op") });
        // Only the detail text is checked, not the status code.
        Assert.Contains("no right to create", refused.Body.GetProperty("detail").GetString());
        string name = Unique("Part");
        await Create(user, 103, name);
        // Repeating an existing name for the same type fails with 500.
        Assert.Equal(500, (await Post(user, "/api/objects/create", new { typeId = 103, name })).Status);
        // Neither the refused nor the failed creation leaves a checkout open.
        Assert.Equal(openCheckouts, (await Post(user, "/api/checkouts/get-all", new { })).Body.GetArrayLength());
    }

    [Fact]
    public async Task StateMustBeInTheModelAndAmongTheNextStates()
    {
        HttpClient user = await fixture.Server.ClientFor("ivanov");
        int part = await Create(user, 103, Unique("Part"));

        // An id missing from the model gives 404; one that exists but is not a next state gives
        // 422, and the state stays at 1.
        Assert.Equal(404, (await Post(user, $"/api/objects/{part}/states/update", new { id = 99 })).Status);
        Assert.Equal(422, (await Post(user, $"/api/objects/{part}/states/update", new { id = 4 })).Status);
        Assert.Equal(1, (await Read(user, part)).Body.GetProperty("sourceObject").GetProperty("stateId").GetInt32());
    }

    [Fact]
    public async Task TypeFunctionIsFoundOnTheBaseTypeAndRunsItsScript()
    {
        HttpClient user = await fixture.Server.ClientFor("ivanov");
        int part = await Create(user, 103, Unique("Part"));
        // The trailing "x" puts "7x" after the last dash, so the script finds no number.
        int numberless = await Create(user, 103, Unique("Part") + "x");
        int technology = await Create(user, 105, Unique("Tech"));

        // An empty name, an unknown name and a function the Технология type lacks all give 404.
        Assert.Equal(404, (await Post(user, $"/api/objects/{part}/type-functions/execute-by-name", new { functionName = "" })).Status);
        Assert.Equal(404, (await Post(user, $"/api/objects/{part}/type-functions/execute-by-name", new { functionName = "NoSuch" })).Status);
        Assert.Equal(404, (await Post(user, $"/api/objects/{technology}/type-functions/execute-by-name", new { functionName = "DesignationNumber" })).Status);
        // The script of Изделие reads the number after the last dash of the name and throws without one.
        Answer failed = await Post(user, $"/api/objects/{numberless}/type-functions/execute-by-name", new { functionName = "DesignationNumber" });
        Assert.Contains("нет номера", failed.Body.GetProperty("detail").GetString());
    }

    [Fact]
    public async Task VersionsAndTechnologiesNeedATechnologyContext()
    {
        HttpClient user = await fixture.Server.ClientFor("ivanov");
        int part = await Create(user, 103, Unique("Part"));
        int technology = await Create(user, 105, Unique("Tech"));

        // Without the context header versioning is refused with 422, and segment index 0 is
        // refused with 422 even with the header.
        Assert.Equal(422, (await Post(user, $"/api/objects/{part}/create-version", new { defaultVersionSegmentIndex = 1 })).Status);
        Assert.Equal(422, (await Post(user, $"/api/objects/{part}/create-version", new { defaultVersionSegmentIndex = 0 }, technology)).Status);
        // A template id that does not exist gives 404, and after these failures the part is still
        // at version "1".
        Assert.Equal(404, (await Post(user, $"/api/objects/{part}/connect-technology", int.MaxValue, technology)).Status);
        Assert.Equal("1", (await Read(user, part)).Body.GetProperty("sourceObject").GetProperty("version").GetString());
    }

    [Fact]
    public async Task DeletionKeepsObjectsOutsideACheckoutAndLinkedOnes()
    {
        HttpClient user = await fixture.Server.ClientFor("ivanov");
        int assembly = await Create(user, 104, Unique("Asm"));
        int part = (await Post(user, $"/api/objects/{assembly}/children/create", new { typeId = 103, name = Unique("Part"), linkTypeId = 200 })).Body.GetProperty("objectId2").GetInt32();

        // Without a checkout the reply is not an error, but wasDelete is false.
        JsonElement outside = (await Post(user, $"/api/objects/{assembly}/delete", new { })).Body;
        Assert.False(outside.GetProperty("wasDelete").GetBoolean());
        // Naming the parent is refused with 422. Without it the call must not return 200, though
        // the exact status is left open. Both objects stay readable.
        Assert.Equal(422, (await Post(user, $"/api/objects/{part}/delete", new { parentId = assembly })).Status);
        Assert.False((await Post(user, $"/api/objects/{part}/delete", new { })).Status is 200);
        Assert.Equal(200, (await Read(user, part)).Status);
        Assert.Equal(200, (await Read(user, assembly)).Status);

        // In a batch, the linked object is refused on its own and the loose one is still deleted.
        int loose = await Create(user, 103, Unique("Loose"));
        int checkout = (await Post(user, "/api/checkouts/create", new { objectId = assembly, description = "batch" })).Body.GetProperty("id").GetInt32();
        // The whole batch returns 200 even though one item is refused; the part still has its link
        // to the assembly, and loose has none.
        Answer batch = await Post(user, "/api/objects/delete-multiple", new object[] { new { objectId = part }, new { objectId = loose } }, checkoutId: checkout);
        Assert.Equal(200, batch.Status);
        Assert.Equal(new[] { false, true }, batch.Body.EnumerateArray().Select(item => item.GetProperty("wasDelete").GetBoolean()));
        Assert.Equal(200, (await Read(user, part)).Status);
    }
}
