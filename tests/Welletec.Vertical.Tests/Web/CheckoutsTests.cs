/*
 * Exercises the checkout endpoints through the server over HTTP. Every call goes through one POST
 * helper, which can add the tech-data-context header naming a checkout. The tests judge the effect
 * of a change by reading the "Наименование" attribute inside and outside that checkout. The first
 * test walks create, connect, add-object, save, disconnect and checkin. The second covers an
 * object locked by another checkout and what cancel undoes. The third expects 404 for an unknown
 * checkout id on three actions.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace Welletec.Vertical.Tests.Web;

/// <summary>
/// Checkouts through the server on the stand-in: objects taken into a checkout are changed there (requests with the
/// tech-data-context header naming it) and the changes are seen outside only after check-in.
/// </summary>
[Collection(nameof(ModelServer))]
public class CheckoutsTests(ModelServer fixture)
{
    /// <summary>
    /// Returns the status as an int and the body as raw text. A checkoutId of 0 sends no header, so
    /// the request acts outside any checkout. Otherwise the header value is JSON such as
    /// {"checkoutId":12}.
    /// </summary>
    private static async Task<(int Status, string Text)> Post(HttpClient user, string path, object body, int checkoutId = 0)
    {
        using var request = new HttpRequestMessage(HttpMethod.Post, path) { Content = JsonContent.Create(body) };
        if (checkoutId != 0)
        {
            request.Headers.Add("tech-data-context", JsonSerializer.Serialize(new { checkoutId }));
        }

        HttpResponseMessage response = await user.SendAsync(request);
        // The body is read whatever the status, so callers can check error text as well as success
        // payloads.
        return ((int)response.StatusCode, await response.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// Fails the test unless the server answers 200, then returns the new checkout's id from the
    /// JSON body.
    /// </summary>
    private static async Task<int> Create(HttpClient user, int objectId, string description)
    {
        var (status, text) = await Post(user, "/api/checkouts/create", new { objectId, description });
        Assert.Equal(200, status);
        return JsonDocument.Parse(text).RootElement.GetProperty("id").GetInt32();
    }

    /// <summary>
    /// The attribute value is itself JSON-serialized, so the title Вал 2 goes out as the JSON
    /// string "\"Вал 2\"" inside the body.
    /// </summary>
    private static async Task<int> SetTitle(HttpClient user, int id, string title, int checkoutId) =>
        (await Post(user, $"/api/objects/{id}/attributes/update-by-name", new { name = "Наименование", value = JsonSerializer.Serialize(title) }, checkoutId)).Status;

    /// <summary>
    /// Picks the single attribute named "Наименование" from get-all. Single throws if that name is
    /// absent or repeated. A checkoutId of 0 reads the object as seen outside any checkout.
    /// </summary>
    private static async Task<string> Title(HttpClient user, int id, int checkoutId = 0)
    {
        var (_, text) = await Post(user, $"/api/objects/{id}/attributes/get-all", new { }, checkoutId);
        return JsonDocument.Parse(text).RootElement.EnumerateArray().Single(item => item.GetProperty("name").GetString() == "Наименование")
            .GetProperty("value").GetString();
    }

    /// <summary>
    /// Maps each listed checkout id to its description. ToDictionary throws if get-all ever lists
    /// the same id twice.
    /// </summary>
    private static async Task<Dictionary<int, string>> All(HttpClient user) =>
        JsonDocument.Parse((await Post(user, "/api/checkouts/get-all", new { })).Text).RootElement.EnumerateArray()
            .ToDictionary(item => item.GetProperty("id").GetInt32(), item => item.GetProperty("description").GetString());

    /// <summary>
    /// Returns the body as it is: the holding checkout's id as text, or an empty string once the
    /// object is free.
    /// </summary>
    private static async Task<string> CheckoutOf(HttpClient user, int id) => (await Post(user, $"/api/objects/{id}/get-checkout", new { })).Text;

    [Fact]
    public async Task ChangesMadeInACheckoutAreSeenOutsideOnlyAfterCheckIn()
    {
        HttpClient user = await fixture.Server.ClientFor("ivanov");
        var plm = await PlmData.Create(fixture, "checkouts");
        int assembly = await plm.Object("Сборочная единица", "ASM", "Узел"), part = await plm.Object("Деталь", "PART", "Вал");
        await plm.Link(assembly, part, "Состоит из ...");

        var (_, created) = await Post(user, "/api/checkouts/create", new { objectId = assembly, description = "checkouts" });
        int checkout = JsonDocument.Parse(created).RootElement.GetProperty("id").GetInt32();
        // The server extends the given description, here "checkouts", into the form this assertion
        // expects.
        Assert.Equal("checkouts, 1 (Сборочная единица)", JsonDocument.Parse(created).RootElement.GetProperty("description").GetString());
        Assert.Equal(204, (await Post(user, $"/api/checkouts/{checkout}/connect", new { })).Status);
        Assert.Equal(204, (await Post(user, $"/api/checkouts/{checkout}/add-object", new { id = part }, checkout)).Status);
        // Adding the part inside the checkout makes get-checkout report that checkout's id for it.
        Assert.Equal(checkout.ToString(), await CheckoutOf(user, part));

        Assert.Equal(204, await SetTitle(user, assembly, "Узел 2", checkout));
        Assert.Equal(204, await SetTitle(user, part, "Вал 2", checkout));
        Assert.Equal(204, (await Post(user, $"/api/checkouts/{checkout}/save", new { }, checkout)).Status);
        // After save, the new title is visible only to requests that carry the checkout header. A
        // plain read still sees the old value.
        Assert.Equal(["Вал 2", "Вал"], [await Title(user, part, checkout), await Title(user, part)]);
        Assert.Equal(204, (await Post(user, $"/api/checkouts/{checkout}/disconnect", new { })).Status);

        // Check-in carries the checkout header, and only after it do plain reads see both new
        // titles.
        Assert.Equal(204, (await Post(user, $"/api/checkouts/{checkout}/checkin", new { }, checkout)).Status);
        Assert.Equal(["Узел 2", "Вал 2"], [await Title(user, assembly), await Title(user, part)]);
        // The empty answer shows the part is no longer held by any checkout.
        Assert.Equal("", await CheckoutOf(user, part));
    }

    [Fact]
    public async Task AnObjectLockedByAnotherCheckoutIsRefusedAndCancelLeavesItAsItWas()
    {
        HttpClient user = await fixture.Server.ClientFor("ivanov");
        var plm = await PlmData.Create(fixture, "checkouts");
        int part = await plm.Object("Деталь", "PART", "Вал"), technology = await plm.Object("Технология", "TP");
        // Two checkouts each start from a different object, so the part belongs to the first
        // alone.
        int first = await Create(user, part, "first"), second = await Create(user, technology, "second");
        Dictionary<int, string> all = await All(user);
        Assert.Equal(["first, 1 (Деталь)", "second, 1 (Технология)"], [all[first], all[second]]);
        // Changing the title inside the first checkout gives cancel something to undo later.
        Assert.Equal(204, await SetTitle(user, part, "Вал 2", first));

        // A locked object can neither start a new checkout, nor be added to another one, nor be
        // edited through it. All three answer 422.
        Assert.Equal(422, (await Post(user, "/api/checkouts/create", new { objectId = part, description = "again" })).Status);
        var (status, text) = await Post(user, $"/api/checkouts/{second}/add-object", new { id = part }, second);
        Assert.Equal(422, status);
        Assert.Contains("locked in another checkout", text);
        Assert.Equal(422, await SetTitle(user, part, "Вал 3", second));

        Assert.Equal(204, (await Post(user, $"/api/checkouts/{first}/cancel", new { }, first)).Status);
        // Cancel discards the change made in the first checkout and frees the part, so the second
        // checkout can then take it.
        Assert.Equal("Вал", await Title(user, part));
        Assert.Equal("", await CheckoutOf(user, part));
        Assert.Equal(204, (await Post(user, $"/api/checkouts/{second}/add-object", new { id = part }, second)).Status);
        Assert.Equal(204, (await Post(user, $"/api/checkouts/{second}/cancel", new { }, second)).Status);
        all = await All(user);
        // Cancelled checkouts no longer appear in get-all.
        Assert.False(all.ContainsKey(first) || all.ContainsKey(second));
    }

    [Fact]
    public async Task AnUnknownCheckoutIsRefusedWith404()
    {
        HttpClient user = await fixture.Server.ClientFor("ivanov");
        foreach (string action in new[] { "checkin", "cancel", "connect" })
        {
            // The test expects no checkout to carry id 999999, so each of the three actions must
            // answer 404.
            Assert.Equal(404, (await Post(user, $"/api/checkouts/999999/{action}", new { })).Status);
        }
    }
}
