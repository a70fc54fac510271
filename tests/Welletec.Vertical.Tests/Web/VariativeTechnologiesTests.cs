/*
 * Tests variative technologies: a prototype technology, variants made from it for parts, and
 * per-variant object states on the shared ModelServer fixture. Paths without a leading slash go to
 * /api/variative-technologies/, while others are used as-is. Read requires a success status and
 * parses the body, and Problem returns the status with the problem detail. State and States read
 * the templatedState of a prototype link across variants. The main test runs one ordered story
 * whose steps depend on each other, with restore and group updates needing a checkout of the
 * variant. The second test maps refused requests to their status and detail.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Welletec.Vertical.Loodsman;
using Xunit;

namespace Welletec.Vertical.Tests.Web;

/// <summary>
/// A prototype technology with variants made for three parts, objects changed, excluded and restored in the first variant,
/// states read back over several variants, a version of the prototype and change groups carried from the prototype to its variants.
/// </summary>
[Collection(nameof(ModelServer))]
public class VariativeTechnologiesTests(ModelServer fixture)
{
    /// <summary>
    /// templatedState values returned by get-object-states-by-variants, as the assertions below
    /// read them.
    /// </summary>
    private const int Original = 0, Changed = 1, Excluded = 4;

    [Fact]
    public async Task VariantIsMadeChangedRestoredVersionedAndGetsTheChangeGroups()
    {
        HttpClient user = await fixture.Server.ClientFor("ivanov");
        var plm = await PlmData.Create(fixture, "variants");
        int part = await plm.Object("Деталь", "PART"), part2 = await plm.Object("Деталь", "PART2"), part3 = await plm.Object("Деталь", "PART3");
        int prototype = await plm.Object("Технология", "PROTO"), first = await plm.Object("Операция", "005"), second = await plm.Object("Операция", "010");
        int firstLink = await plm.Link(prototype, first, "Операции технологии"), secondLink = await plm.Link(prototype, second, "Операции технологии");

        // Three variants are made in one call, one per part, and their ids are read from each
        // item's object.id in the order the parts were given.
        JsonElement created = await Read(user, $"prototypes/{prototype}/variants/create", new[] { new { dseId = part }, new { dseId = part2 }, new { dseId = part3 } });
        int[] variants = created.EnumerateArray().Select(item => item.GetProperty("object").GetProperty("id").GetInt32()).ToArray();
        int variant = variants[0];
        // Maps each prototype object to the id of the variant's own link to it, so variant-side
        // calls can be addressed by the prototype object they came from.
        Dictionary<int, int> links = (await Read(user, $"/api/objects/{variant}/children/get-all", new { })).EnumerateArray()
            .ToDictionary(item => item.GetProperty("sourceObject").GetProperty("id").GetInt32(), item => item.GetProperty("link").GetProperty("id").GetInt32());
        Assert.Equal(Original, await State(user, prototype, firstLink, variant));

        JsonElement change = (await Read(user, $"variants/{variant}/change-object", new { id = links[first] }))[0];
        // Changing the object in the first variant affects only that variant: the other two and
        // the other link stay in their original state.
        Assert.Equal(new[] { Changed, Original, Original }, await States(user, prototype, firstLink, variants));
        Assert.Equal(new[] { Original, Original, Original }, await States(user, prototype, secondLink, variants));
        // The prototype's changed-objects list for the link points, through sourceObject, to the
        // object the change created.
        Assert.Equal(change.GetProperty("objectId").GetInt32(), (await Read(user, $"prototypes/{prototype}/get-changed-objects", new { id = firstLink }))[0].GetProperty("sourceObject").GetProperty("id").GetInt32());
        await Read(user, $"variants/{variant}/exclude-object", new { id = links[second] });
        Assert.Equal(Excluded, await State(user, prototype, secondLink, variant));

        // Steps from here on run in a checkout of the first variant; the earlier change and
        // exclude calls were made without one.
        int checkout = (await Read(user, "/api/checkouts/create", new { objectId = variant, description = "variants" })).GetProperty("id").GetInt32();
        // Restore is addressed by the prototype's link id rather than the variant's link, and it
        // brings the excluded object back to the original state.
        await Read(user, $"variants/{variant}/restore-object", new { linkId = secondLink, isRestoreSingleObject = true }, checkout);
        Assert.Equal(Original, await State(user, prototype, secondLink, variant));

        // With a link, the group goes to the variants' changed objects only, not to the objects they share.
        await plm.Client.ObjectConfiguration.NewChangeGroup2Async(new NewChangeGroup2InputDto { VersionId = first, GroupType = 1, ChangeGroupName = "Переход" }, default);
        // Runs under the variant's checkout; the following assertion checks only the object
        // created by the earlier change.
        await Read(user, $"prototypes/{prototype}/update-groups-changing-variants", new { requestType = 0, groupName = "Переход", linkId = firstLink }, checkout);
        // The object the change created now carries exactly the one group name.
        Assert.Equal("Переход", Assert.Single(await Groups(plm, change.GetProperty("objectId").GetInt32())).Item1);

        // The version call repeats the prototype id in the body, and the path has only the id
        // before create-version.
        JsonElement version = await Read(user, $"{prototype}/create-version", new { objectId = prototype, rootVersionCreationType = 1, defaultVersionSegmentIndex = 1 });
        Assert.Equal("2", version.GetProperty("prototype").GetProperty("version").GetString());
        // The variant is reported as skipped rather than versioned along with the prototype.
        Assert.Equal(variant, version.GetProperty("skippedObjects")[0].GetProperty("id").GetInt32());

        // This group is made on the prototype with one basic variant named "01", before the server
        // spreads it to the variant.
        int group = await plm.Client.ObjectConfiguration.NewChangeGroup2Async(new NewChangeGroup2InputDto { VersionId = prototype, GroupType = 1, ChangeGroupName = "Исполнение" }, default);
        await plm.Client.ObjectConfiguration.NewChangeVariant2Async(new NewChangeVariant2InputDto { ChangeGroupId = group, IsBasic = true, ChangeVariantName = "01" }, default);
        string groups = $"prototypes/{prototype}/update-groups-changing-variants";
        await Read(user, groups, new { requestType = 0, groupName = "Исполнение" }, checkout);
        await Read(user, groups, new { requestType = 1, groupName = "Исполнение", variantName = "01" }, checkout);
        await Read(user, groups, new { requestType = 3, groupName = "Исполнение", variantName = "01", newVariantName = "02" }, checkout);
        // After the three calls with request types 0, 1 and 3, the variant holds one group whose
        // variant name is the newVariantName of the last call.
        Assert.Equal(("Исполнение", "02"), Assert.Single(await Groups(plm, variant)));
    }

    [Fact]
    public async Task VariantRequestsAreRefused()
    {
        HttpClient user = await fixture.Server.ClientFor("ivanov");
        var plm = await PlmData.Create(fixture, "variants");
        int part = await plm.Object("Деталь", "PART"), prototype = await plm.Object("Технология", "PROTO");
        int operation = await plm.Object("Операция", "005");
        int link = await plm.Link(prototype, operation, "Операции технологии");
        int variant = (await Read(user, $"prototypes/{prototype}/variants/create", new[] { new { dseId = part } }))[0].GetProperty("object").GetProperty("id").GetInt32();
        int variantLink = (await Read(user, $"/api/objects/{variant}/children/get-all", new { })).EnumerateArray()
            .Single(item => item.GetProperty("sourceObject").GetProperty("id").GetInt32() == operation).GetProperty("link").GetProperty("id").GetInt32();
        // The id returned for the change is the link to the changed object, which is then changed
        // a second time to trigger the refusal.
        int changedLink = (await Read(user, $"variants/{variant}/change-object", new { id = variantLink }))[0].GetProperty("linkId").GetInt32();

        Assert.Equal((422, "The object has already been changed."), await Problem(user, $"variants/{variant}/change-object", new { id = changedLink }));
        Assert.Equal((422, "This object is not a technology."), await Problem(user, $"variants/{part}/exclude-object", new { id = link }));
        Assert.Equal((422, "This object is not a technology."), await Problem(user, $"{part}/create-version", new { objectId = part, rootVersionCreationType = 1 }));
        // Restore on the prototype itself is refused because it is not a single technology.
        Assert.Equal((422, "The technology is not a single technology."), await Problem(user, $"variants/{prototype}/restore-object", new { linkId = link }));
        // An unknown product id in the create request is reported as 404.
        Assert.Equal((404, "The product was not found."), await Problem(user, $"prototypes/{prototype}/variants/create", new[] { new { dseId = int.MaxValue } }));
        Assert.Equal(HttpStatusCode.InternalServerError, (await Post(user, $"prototypes/{prototype}/update-groups-changing-variants", new { requestType = 1, groupName = "Исполнение", variantName = "" })).StatusCode);
    }

    /// <summary>
    /// Reads the state for a single variant by passing it as a one-element array and taking the
    /// first result.
    /// </summary>
    private static async Task<int> State(HttpClient user, int prototype, int linkId, int variant) => (await States(user, prototype, linkId, variant))[0];

    /// <summary>
    /// One state is returned for each variant id given, in the same order, for the prototype's
    /// link.
    /// </summary>
    private static async Task<int[]> States(HttpClient user, int prototype, int linkId, params int[] variantsIds) =>
        (await Read(user, $"prototypes/{prototype}/get-object-states-by-variants", new { linkId, variantsIds })).EnumerateArray()
            .Select(item => item.GetProperty("templatedState").GetInt32()).ToArray();

    /// <summary>
    /// Reads the version information in mode 20 straight from the PLM client and pairs each group
    /// name with its variant name; Cast fails if any item is of another type.
    /// </summary>
    private static async Task<IEnumerable<(string, string)>> Groups(PlmData plm, int objectId) =>
        (await plm.Client.ObjectInfo.GetInfoAboutVersionAsync("", "", "", objectId, 20, default)).Cast<GetInfoAboutVersionMode20OutputDto>()
            .Select(item => (item.GroupChangeName, item.VariantName));

    private static Task<HttpResponseMessage> Post(HttpClient user, string path, object body, int checkoutId = 0)
    {
        // Paths starting with '/' are used unchanged, so the same helper serves general object and
        // checkout routes.
        var request = new HttpRequestMessage(HttpMethod.Post, path.StartsWith('/') ? path : "/api/variative-technologies/" + path) { Content = JsonContent.Create(body) };
        if (checkoutId != 0)
        {
            // The checkout travels in the same header format as in the technology tests, and is
            // left out when the id is 0.
            request.Headers.Add("tech-data-context", JsonSerializer.Serialize(new { checkoutId }));
        }

        return user.SendAsync(request);
    }

    private static async Task<JsonElement> Read(HttpClient user, string path, object body, int checkoutId = 0)
    {
        HttpResponseMessage response = await Post(user, path, body, checkoutId);
        string text = await response.Content.ReadAsStringAsync();
        // The response text is the assertion message, so a failing step shows the server's problem
        // body.
        Assert.True(response.IsSuccessStatusCode, text);
        return JsonDocument.Parse(text).RootElement;
    }

    /// <summary>
    /// Sent without a checkout; expects a JSON body with a detail property, and otherwise fails
    /// while reading it.
    /// </summary>
    private static async Task<(int, string)> Problem(HttpClient user, string path, object body)
    {
        HttpResponseMessage response = await Post(user, path, body);
        return ((int)response.StatusCode, (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("detail").GetString());
    }
}
