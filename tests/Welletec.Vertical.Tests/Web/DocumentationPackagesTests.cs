/*
 * Drives /api/documentation/packages as a user over PLM data made by PlmData. The tests cover a
 * package's default parameters, its creation under a checkout, its parameter updates, and the
 * approved documents derived from a statistics attribute. Another test writes its own default
 * parameter rules into the profile through WriteDocumentationParameters. It then restores the
 * global settings in a finally block, so later tests see the restored defaults again. The last
 * test checks which refusals come back with which status codes. Post prefixes relative methods
 * with the packages route and adds the checkout header when given a non-zero id.
 */
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using Welletec.Common.Web.DataModels;
using Welletec.Common.Web.Client;
using Welletec.Common.Web.Profiles;
using Welletec.Vertical.Core;
using Xunit;

namespace Welletec.Vertical.Tests.Web;

/// <summary>
/// Documents packages of a technology through the server on the stand-in, with the documentation parameters and
/// the templates that the restore actions store.
/// </summary>
[Collection(nameof(ModelServer))]
public class DocumentationPackagesTests(ModelServer fixture)
{
    /// <summary>
    /// Restore actions run as admin; they rewrite the stored settings these tests read.
    /// </summary>
    private static readonly Guid RestoreGlobalSettingsId = Guid.Parse("B3C2D1E0-4F56-7A89-BC01-2D3E4F506172");
    private static readonly Guid RestoreReportBuilderSettingsId = Guid.Parse("6e80788b-9ac9-441f-a82a-4038ccdf91b5");
    /// <summary>
    /// Key of the route card template, the only template the restored defaults are expected to
    /// hold.
    /// </summary>
    private const string RouteCardKey = "5b1e0c3a-7f2d-4c61-9a8e-3d4f5a6b7c80";

    [Fact]
    public async Task PackageIsCreatedWithItsParametersChangedAndItsApprovedDocumentsRead()
    {
        HttpClient admin = await fixture.Server.ClientFor("admin");
        // Both restores must succeed before the defaults are read, because the test expects
        // exactly one route card template in them.
        Assert.Equal(TechProcessState.Succeed, await ModelServer.RunAction(admin, RestoreGlobalSettingsId));
        Assert.Equal(TechProcessState.Succeed, await ModelServer.RunAction(admin, RestoreReportBuilderSettingsId));
        HttpClient user = await fixture.Server.ClientFor("ivanov");
        var plm = await PlmData.Create(fixture, "packages");
        int technology = await plm.Object("Технология", "TP"), operation = await plm.Object("Операция", "005"), control = await plm.Object("Операция контроля", "010");
        await plm.Link(technology, operation, "Операции технологии");
        await plm.Link(technology, control, "Операции технологии");
        // The part is linked to the technology; the approved documents later report the technology
        // as their main object's technology.
        await plm.Link(await plm.Object("Деталь", "PART"), technology, "Технология изделия");

        var (_, defaults) = await Post(user, "get-default-parameters", technology);
        Assert.True(defaults.GetProperty("generatePackage").GetBoolean());
        JsonElement routeCard = Assert.Single(defaults.GetProperty("templates").EnumerateArray());
        // A known template in the defaults is expected with state 0.
        Assert.Equal((RouteCardKey, 0), (routeCard.GetProperty("key").GetString(), routeCard.GetProperty("state").GetInt32()));

        var (_, created) = await Post(user, "/api/checkouts/create", new { objectId = technology, description = "packages" });
        int checkout = created.GetProperty("id").GetInt32();
        var (status, id) = await Post(user, "create", new { technologyId = technology, packageKeyAttribute = plm.Name("SET"),
            parameters = new { generatePackage = true, endToEndNumberingStart = 3, templates = new[] { new { key = RouteCardKey, name = "Маршрутная карта" } } } }, checkout);
        Assert.Equal(200, status);
        int package = id.GetInt32();
        Assert.Equal(3, (await Post(user, $"{package}/get-parameters", new { }, checkout)).Json.GetProperty("endToEndNumberingStart").GetInt32());

        // The update names a second template under a fresh random key, which matches no template,
        // plus one designation for the operation.
        Assert.Equal(200, (await Post(user, $"{package}/update-parameters", new { fillChangesBlocks = true, templates = new[] { new { key = RouteCardKey, name = "Маршрутная карта" }, new { key = Guid.NewGuid().ToString(), name = plm.Name("no template") } },
            designations = new[] { new { mainObjectFamilyId = operation, documentDesignation = plm.Name("ОК"), mainObjectTechnologyId = technology } } }, checkout)).Status);
        var (_, read) = await Post(user, $"{package}/get-parameters", new { }, checkout);
        // The update omitted endToEndNumberingStart, and the test expects it to read 0 rather than
        // the 3 set at creation, so an update replaces the stored parameters rather than merging
        // them.
        Assert.Equal((true, 0), (read.GetProperty("fillChangesBlocks").GetBoolean(), read.GetProperty("endToEndNumberingStart").GetInt32()));
        // The known route card reads state 0, and the template with the random key reads state 2.
        Assert.Equal([0, 2], read.GetProperty("templates").EnumerateArray().Select(item => item.GetProperty("state").GetInt32()));
        JsonElement designation = Assert.Single(read.GetProperty("designations").EnumerateArray());
        // The stored designation reads state 3, and its technology id comes back resolved as an
        // object with that id.
        Assert.Equal((3, technology), (designation.GetProperty("state").GetInt32(), designation.GetProperty("mainObjectTechnology").GetProperty("id").GetInt32()));

        // Before any statistics are uploaded, the package has no approved documents.
        Assert.Empty((await Post(user, $"{package}/get-approved-documents", new { }, checkout)).Json.EnumerateArray());
        // The $$ raw string makes single braces literal, so only {{...}} is interpolated. Each
        // call yields one page entry with its template, main object and status.
        string Page(int obj, string template, int pageStatus) => $$"""{"TemplateId":"{{template}}","MainObjectId":"{{obj}}","Status":{{pageStatus}}}""";
        // There are five pages: the technology's route card with status 0 and with status 2, the
        // operation's with status 1, and two for the control operation, one under an unknown
        // template with status 0 and one with status 3. The expected result lists the technology
        // once and the operation, and neither control page.
        string essentials = $$"""{"Pages":[{{Page(technology, RouteCardKey, 0)}},{{Page(technology, RouteCardKey, 2)}},{{Page(operation, RouteCardKey, 1)}},{{Page(control, Guid.NewGuid().ToString(), 0)}},{{Page(control, RouteCardKey, 3)}}]}""";
        // The statistics JSON is stored as the package's attribute value, which
        // get-approved-documents then reads.
        await plm.Client.Pdm.UploadAttributeValueFromFileAsync(package, "Статистика комплекта ТД", false, Encoding.UTF8.GetBytes(essentials), default);
        var (_, approved) = await Post(user, $"{package}/get-approved-documents", new { }, checkout);
        Assert.Equal([technology, operation], approved.EnumerateArray().Select(item => item.GetProperty("mainObject").GetProperty("id").GetInt32()));
        // Every approved document is expected under the route card's code and the technology
        // linked to the package.
        Assert.All(approved.EnumerateArray(), item => Assert.Equal(("МК", technology), (item.GetProperty("template").GetProperty("code").GetString(), item.GetProperty("mainObjectTechnology").GetProperty("id").GetInt32())));
    }

    [Fact]
    public async Task DefaultParametersComeFromTheRuleOfTheTechnologysType()
    {
        HttpClient admin = await fixture.Server.ClientFor("admin");
        HttpClient user = await fixture.Server.ClientFor("ivanov");
        var plm = await PlmData.Create(fixture, "packages");
        int technology = await plm.Object("Технология", "TP");
        try
        {
            // A rule that names no type applies to every technology; a rule for templates never applies to a plain technology.
            await WriteDocumentationParameters("""[{"techonlogyTypes":[],"parameters":{"generatePackage":true}},{"isTemplate":true,"techonlogyTypes":["Технология"],"parameters":{"endToEndNumberingStart":5}}]""");
            var (status, forAll) = await Post(user, "get-default-parameters", technology);
            Assert.Equal((200, true), (status, forAll.GetProperty("generatePackage").GetBoolean()));
            Assert.NotEqual(5, forAll.GetProperty("endToEndNumberingStart").GetInt32());
            // No rule here names templates, so the defaults are expected to carry none.
            Assert.Empty(forAll.GetProperty("templates").EnumerateArray());

            // Of two rules, only the one listing "Технология" matches the technology's type, so
            // the expected start is 2, not 1.
            await WriteDocumentationParameters("""[{"techonlogyTypes":["Объект"],"parameters":{"endToEndNumberingStart":1}},{"techonlogyTypes":["Технология"],"parameters":{"endToEndNumberingStart":2}}]""");
            Assert.Equal(2, (await Post(user, "get-default-parameters", technology)).Json.GetProperty("endToEndNumberingStart").GetInt32());
        }
        finally
        {
            // Runs even when an assert fails, so the rules written above never outlive this test.
            Assert.Equal(TechProcessState.Succeed, await ModelServer.RunAction(admin, RestoreGlobalSettingsId));
        }
    }

    [Fact]
    public async Task PackageRequestsAreRefused()
    {
        HttpClient user = await fixture.Server.ClientFor("ivanov");
        var plm = await PlmData.Create(fixture, "packages");
        // The package object is made directly in the PLM and is never linked to a technology.
        int technology = await plm.Object("Технология", "TP"), operation = await plm.Object("Операция", "005"), loose = await plm.Object("Комплект ТД", "SET");

        Assert.Equal(404, (await Post(user, "get-default-parameters", operation)).Status);
        // int.MaxValue is used as an id no object has.
        Assert.Equal(404, (await Post(user, "create", new { technologyId = int.MaxValue, packageKeyAttribute = plm.Name("SET2") })).Status);
        // A valid technology without a checkout header is refused with 422.
        Assert.Equal(422, (await Post(user, "create", new { technologyId = technology, packageKeyAttribute = plm.Name("SET2") })).Status);
        // A technology's id used as a package id is not found.
        Assert.Equal(404, (await Post(user, $"{technology}/get-parameters", new { })).Status);
        Assert.Equal(404, (await Post(user, $"{int.MaxValue}/update-parameters", new { })).Status);
        Assert.Equal(404, (await Post(user, $"{operation}/get-approved-documents", new { })).Status);
        // A package with no stored parameters reads as defaults, but has no approved documents without its technology.
        Assert.False((await Post(user, $"{loose}/get-parameters", new { })).Json.GetProperty("generatePackage").GetBoolean());
        var (status, problem) = await Post(user, $"{loose}/get-approved-documents", new { });
        // The refusal comes as status 500 with this text in the problem detail.
        Assert.Equal((500, "The documents package is not linked to a technology."), (status, problem.GetProperty("detail").GetString()));
    }

    private async Task WriteDocumentationParameters(string rules)
    {
        // A separate client to the StandIn address, authorized with a bearer token from signing in
        // as admin, writes the profile directly.
        using var client = new HttpClient { BaseAddress = new Uri(fixture.StandIn.Address) };
        client.DefaultRequestHeaders.TryAddWithoutValidation("authorization", "Bearer " + await fixture.StandIn.SignIn("admin"));
        var profile = await Profile.OpenAsync(new ProfilesClient(client), VerticalEnvironment.ApplicationId);
        var node = await profile.EnsureNodeAsync(["Vertical", "Documentation"]);
        // EnsureAsync is given an empty string value for the Parameters entry under
        // Vertical/Documentation.
        var parameter = await node.Parameters.EnsureAsync(new ProfileParameterDto { Name = "Parameters", ValueType = ProfileParameterValueType.String, Value = string.Empty });
        // The whole value is overwritten, with the rules array wrapped under
        // documentsPackageDefaultParameters, so any earlier rules are dropped.
        await parameter.SetValueAsync($$"""{"documentsPackageDefaultParameters":{{rules}}}""");
    }

    private static async Task<(int Status, JsonElement Json)> Post(HttpClient user, string method, object body, int checkoutId = 0)
    {
        // A leading '/' keeps the path as given; otherwise the method is appended to the packages
        // route. The using disposes the request after the reply is read.
        using var request = new HttpRequestMessage(HttpMethod.Post, method.StartsWith('/') ? method : "/api/documentation/packages/" + method) { Content = JsonContent.Create(body) };
        if (checkoutId != 0)
        {
            request.Headers.Add("tech-data-context", JsonSerializer.Serialize(new { checkoutId }));
        }

        HttpResponseMessage response = await user.SendAsync(request);
        string text = await response.Content.ReadAsStringAsync();
        return ((int)response.StatusCode, string.IsNullOrEmpty(text) ? default : JsonDocument.Parse(text).RootElement);
    }
}
