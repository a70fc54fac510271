using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Welletec;
using Welletec.Vertical.Core;
using Xunit;

namespace Welletec.Vertical.Tests.Web;

/// <summary>
/// The administration actions and the session settings through the server, on a model the fixture restored.
/// </summary>
[Collection(nameof(ModelServer))]
public class AdministrationTests(ModelServer fixture)
{
    [Fact]
    public async Task ImportRunsOverTheStoredModelAndUsersLoadIt()
    {
        HttpClient admin = await fixture.Server.ClientFor("admin");
        JsonElement actions = await (await admin.PostAsJsonAsync("/api/administration/get-actions", new { })).Content.ReadFromJsonAsync<JsonElement>();
        // Each listed action carries an id and a group object, and the import action must be among
        // them.
        Assert.Contains(actions.EnumerateArray(), action => action.GetProperty("id").GetGuid() == ModelServer.ImportModelId && action.GetProperty("group").ValueKind == JsonValueKind.Object);

        // RunAction reads the state every 100 ms for up to 600 reads. A hung action therefore
        // fails here as InProgress.
        Assert.Equal(TechProcessState.Succeed, await ModelServer.RunAction(admin, ModelServer.ImportModelId));

        HttpClient user = await fixture.Server.ClientFor("ivanov");
        HttpResponseMessage response = await user.PostAsJsonAsync("/api/client/session/get-use-groups-changing-variants", new { });
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
    }

    [Fact]
    public async Task PlainUserCannotStartAnAction()
    {
        HttpClient user = await fixture.Server.ClientFor("ivanov");

        HttpResponseMessage response = await user.PostAsJsonAsync("/api/administration/start-action", new { actionId = ModelServer.ImportModelId });

        // A signed-in user without administration rights gets 403 rather than 401.
        Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
    }

    [Fact]
    public async Task PreCheckWarnsThatStoredDataWillBeReplaced()
    {
        HttpClient admin = await fixture.Server.ClientFor("admin");

        // The fixture already ran this restore, so stored data exists and exactly one warning is
        // expected.
        List<string> warnings = await (await admin.PostAsJsonAsync("/api/administration/pre-check-action", new { actionId = ModelServer.RestoreModelId })).Content.ReadFromJsonAsync<List<string>>();

        Assert.Single(warnings);
    }

    [Fact]
    public async Task ReportBuilderConfigurationIsRestoredByItsOwnId()
    {
        HttpClient admin = await fixture.Server.ClientFor("admin");

        Assert.Equal(TechProcessState.Succeed, await ModelServer.RunAction(admin, Guid.Parse("9BE5E8A1-600A-4B01-B048-2667AD17B854")));

        using var common = new HttpClient { BaseAddress = new Uri(fixture.StandIn.Address) };
        common.DefaultRequestHeaders.Authorization = new("Bearer", await fixture.StandIn.SignIn("admin"));
        JsonElement parameters = await common.GetFromJsonAsync<JsonElement>($"/api/common/profiles/{VerticalEnvironment.ApplicationId}/parameter?path=Vertical&path=Documentation&name=Parameters");
        Assert.Equal(2, JsonDocument.Parse(parameters.GetProperty("value").GetString()).RootElement.GetProperty("reportSavingFileFormat").GetInt32());
    }

    [Fact]
    public async Task SessionSettingReadsBackTheValueSet()
    {
        // No other test here uses petrov, so the value read back can only come from the set call
        // below.
        HttpClient user = await fixture.Server.ClientFor("petrov");

        (await user.PostAsJsonAsync("/api/client/session/set-use-groups-changing-variants", new { isUseCurrentConfig = true })).EnsureSuccessStatusCode();
        JsonElement read = await (await user.PostAsJsonAsync("/api/client/session/get-use-groups-changing-variants", new { })).Content.ReadFromJsonAsync<JsonElement>();

        Assert.True(read.GetProperty("isUseCurrentConfig").GetBoolean());
    }
}
