using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Welletec.Vertical.Core;
using Xunit;

namespace Welletec.Vertical.Tests.Web;

/// <summary>
/// J19 and J2 (session settings): the administration actions through the server, on a model the fixture restored.
/// </summary>
[Collection(nameof(ModelServer))]
public class AdministrationTests(ModelServer fixture)
{
    [Fact]
    public async Task ImportRunsOverTheStoredModelAndUsersLoadIt()
    {
        HttpClient admin = await fixture.Server.ClientFor("admin");
        JsonElement actions = await (await admin.PostAsJsonAsync("/api/administration/get-actions", new { })).Content.ReadFromJsonAsync<JsonElement>();
        Assert.Contains(actions.EnumerateArray(), action => action.GetProperty("id").GetGuid() == ModelServer.ImportModelId && action.GetProperty("group").ValueKind == JsonValueKind.Object);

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

        Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
    }

    [Fact]
    public async Task PreCheckWarnsThatStoredDataWillBeReplaced()
    {
        HttpClient admin = await fixture.Server.ClientFor("admin");

        List<string> warnings = await (await admin.PostAsJsonAsync("/api/administration/pre-check-action", new { actionId = ModelServer.RestoreModelId })).Content.ReadFromJsonAsync<List<string>>();

        Assert.Single(warnings);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task SessionSettingReadsBackTheValueSet(bool value)
    {
        HttpClient user = await fixture.Server.ClientFor("petrov");

        (await user.PostAsJsonAsync("/api/client/session/set-use-groups-changing-variants", new { isUseCurrentConfig = value })).EnsureSuccessStatusCode();
        JsonElement read = await (await user.PostAsJsonAsync("/api/client/session/get-use-groups-changing-variants", new { })).Content.ReadFromJsonAsync<JsonElement>();

        Assert.Equal(value, read.GetProperty("isUseCurrentConfig").GetBoolean());
    }
}
