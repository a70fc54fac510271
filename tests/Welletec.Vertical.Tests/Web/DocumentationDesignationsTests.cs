/*
 * Creates a technology with two operations in the PLM, checks it out, builds a documents package
 * with one route card template, and then drives a report builder session on that package until it
 * completes. It then reads the package's single designation and its registration card. Next it
 * edits that designation by hand, restores it from its card, and registers the edit under a new
 * card. The admin actions must succeed first, and writes to the package carry the checkout id in a
 * request header. Request builds each POST, Post sends it and parses the reply, and Parameters and
 * Designation read the designation back.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Welletec.Vertical.Core;
using Xunit;

namespace Welletec.Vertical.Tests.Web;

/// <summary>
/// Designations of a documents package assigned through a report builder session, then registered and restored
/// from the registration cards.
/// </summary>
[Collection(nameof(ModelServer))]
public class DocumentationDesignationsTests(ModelServer fixture)
{
    /// <summary>
    /// Run in this order as admin actions, and each must end in Succeed before any user request.
    /// These are the same ids that the other test classes name RestoreGlobalSettingsId,
    /// RestorePresentationModelsId and RestoreReportBuilderSettingsId.
    /// </summary>
    private static readonly Guid[] Settings =
    [
        Guid.Parse("B3C2D1E0-4F56-7A89-BC01-2D3E4F506172"),
        Guid.Parse("A27B1F0C-9D23-4B41-B0AB-1F6F1E6D7C92"),
        Guid.Parse("6e80788b-9ac9-441f-a82a-4038ccdf91b5"),
    ];

    /// <summary>
    /// Key of the route card template that the package's parameters name; the other test classes
    /// use the same key as RouteCardKey.
    /// </summary>
    private const string RouteCard = "5b1e0c3a-7f2d-4c61-9a8e-3d4f5a6b7c80";

    [Fact]
    public async Task DesignationsAreAssignedRegisteredAndRestored()
    {
        // Sets the variable for the whole test process, so it must point at the StandIn address
        // before the actions and the session read it.
        Environment.SetEnvironmentVariable("WELLETEC_CAS_URL", fixture.StandIn.Address);
        HttpClient admin = await fixture.Server.ClientFor("admin");
        foreach (Guid action in Settings)
        {
            Assert.Equal(TechProcessState.Succeed, await ModelServer.RunAction(admin, action));
        }

        HttpClient user = await fixture.Server.ClientFor("ivanov");
        var plm = await PlmData.Create(fixture, "designations");
        int technology = await plm.Object("Технология", "TP", "Техпроцесс");
        await plm.Link(technology, await plm.Object("Операция", "005", "Токарная"), "Операции технологии");
        await plm.Link(technology, await plm.Object("Операция", "010", "Фрезерная"), "Операции технологии");
        // The id of this checkout goes into the tech-data-context header of every later package
        // and session request; passing 0 sends no header.
        int checkout = (await Post(user, "/api/checkouts/create", new { objectId = technology, description = "designations" }, 0)).Json.GetProperty("id").GetInt32();
        int package = (await Post(user, "/api/documentation/packages/create", new { technologyId = technology, packageKeyAttribute = plm.Name("SET"),
            parameters = new { generatePackage = true, templates = new[] { new { key = RouteCard, name = "Маршрутная карта" } } } }, checkout)).Json.GetInt32();

        // The start reply already carries the session id and its first state, so the polling below
        // begins from that reply.
        var (status, state) = await Post(user, "sessions/start", new { documentsPackageId = package, action = 0 }, checkout);
        Assert.Equal(200, status);
        string id = state.GetProperty("id").GetString();
        // Polls at most 300 times with 100 ms between calls, so for roughly 30 seconds, while the
        // state reads Running. Any other state ends the loop early, and the assert that follows
        // prints the last state JSON if it is not Completed.
        for (int i = 0; i < 300 && (TechProcessState)state.GetProperty("state").GetInt32() == TechProcessState.Running; i++)
        {
            await Task.Delay(100);
            state = (await Post(user, $"sessions/{id}/get-state", new { }, checkout)).Json;
        }

        Assert.True((TechProcessState)state.GetProperty("state").GetInt32() == TechProcessState.Completed, state.ToString());
        Assert.Equal(200, (await Post(user, $"sessions/{id}/stop", new { }, checkout)).Status);
        JsonElement parameters = await Parameters(user, package, checkout);
        (string designation, int card) = Designation(parameters);
        // A card id above zero shows that the session registered the designation it assigned.
        Assert.True(card > 0, parameters.ToString());

        // A designation edited by hand is restored from its registration card, then registered under a new card.
        string edited = parameters.ToString().Replace(designation, plm.Name("МК"));
        Assert.Equal(200, (await Post(user, $"/api/documentation/packages/{package}/update-parameters", JsonDocument.Parse(edited).RootElement, checkout)).Status);
        Assert.Equal(200, (await Post(user, "restore-designations", new { documentsPackageId = package }, checkout)).Status);
        // Restoring must bring back both the assigned designation and its original card.
        Assert.Equal((designation, card), Designation(await Parameters(user, package, checkout)));
        // The restore undid the hand edit, so the edit is written again before registering it.
        Assert.Equal(200, (await Post(user, $"/api/documentation/packages/{package}/update-parameters", JsonDocument.Parse(edited).RootElement, checkout)).Status);
        HttpResponseMessage register = await user.SendAsync(Request("register-designations", new { documentsPackageId = package }, checkout));
        Assert.Equal(HttpStatusCode.OK, register.StatusCode);
        (string registered, int newCard) = Designation(await Parameters(user, package, checkout));
        Assert.Equal(plm.Name("МК"), registered);
        // Registering the hand-edited designation must produce a card different from the restored
        // one.
        Assert.NotEqual(card, newCard);
    }

    /// <summary>
    /// The absolute path passes through Request unchanged, so this reads from the packages route
    /// and not the designations route.
    /// </summary>
    private static async Task<JsonElement> Parameters(HttpClient user, int package, int checkout) =>
        (await Post(user, $"/api/documentation/packages/{package}/get-parameters", new { }, checkout)).Json;

    private static (string Designation, int Card) Designation(JsonElement parameters)
    {
        // Assert.Single fails the test unless the package holds exactly one designation.
        JsonElement designation = Assert.Single(parameters.GetProperty("designations").EnumerateArray());
        return (designation.GetProperty("documentDesignation").GetString(), designation.GetProperty("registrationCardId").GetInt32());
    }

    [Fact]
    public async Task AnUnknownSessionOrAnObjectThatIsNotAPackageIsNotFound()
    {
        HttpClient user = await fixture.Server.ClientFor("ivanov");
        // Random session ids and checkout 0, so these requests carry no tech-data-context header.
        Assert.Equal(404, (await Post(user, $"sessions/{Guid.NewGuid()}/get-state", new { }, 0)).Status);
        Assert.Equal(404, (await Post(user, $"sessions/{Guid.NewGuid()}/stop", new { }, 0)).Status);
        int technology = await (await PlmData.Create(fixture, "designations")).Object("Технология", "TP");
        // A technology's id given as the package id must be refused as not found, both for a
        // session and for a restore.
        Assert.Equal(404, (await Post(user, "sessions/start", new { documentsPackageId = technology, action = 0 }, 0)).Status);
        Assert.Equal(404, (await Post(user, "restore-designations", new { documentsPackageId = technology }, 0)).Status);
    }

    private static HttpRequestMessage Request(string method, object body, int checkoutId)
    {
        // A method with a leading '/' is used as the path; any other is appended to the
        // designations route. For example, "sessions/start" becomes
        // "/api/documentation/designations/sessions/start".
        var request = new HttpRequestMessage(HttpMethod.Post, method.StartsWith('/') ? method : "/api/documentation/designations/" + method) { Content = JsonContent.Create(body) };
        if (checkoutId != 0)
        {
            // The header value is the checkout id as JSON, for example {"checkoutId":42}.
            request.Headers.Add("tech-data-context", JsonSerializer.Serialize(new { checkoutId }));
        }

        return request;
    }

    private static async Task<(int Status, JsonElement Json)> Post(HttpClient user, string method, object body, int checkoutId)
    {
        HttpResponseMessage response = await user.SendAsync(Request(method, body, checkoutId));
        string text = await response.Content.ReadAsStringAsync();
        // An empty body yields a default JsonElement, so callers read Json only from replies that
        // carry a body.
        return ((int)response.StatusCode, string.IsNullOrEmpty(text) ? default : JsonDocument.Parse(text).RootElement);
    }
}
