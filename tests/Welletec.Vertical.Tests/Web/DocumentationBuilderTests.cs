/*
 * Drives the documentation builder end to end through the server's session endpoints, then runs
 * the builder program by hand on a folder the server prepared. Technology applies the admin
 * settings actions and makes a technology with two operations. Build starts a session and polls
 * its state until the child process leaves the in-progress state. Post and Run wrap the session
 * endpoint calls and the program launch. Each test makes its own objects, and their names are read
 * back through plm.Name rather than written out.
 */
using System.Diagnostics;
using System.IO.Compression;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Welletec.Vertical.Core;
using Xunit;

namespace Welletec.Vertical.Tests.Web;

/// <summary>
/// Documentation built by the report builder, which the server starts as a child process, on a
/// technology with operations and the route card template of the report builder settings; and the report builder program run by hand.
/// </summary>
[Collection(nameof(ModelServer))]
public class DocumentationBuilderTests(ModelServer fixture)
{
    /// <summary>
    /// Each id is run as a server action by the admin in Technology, and each must end as Succeed
    /// before any build starts.
    /// </summary>
    private static readonly Guid[] Settings =
    [
        Guid.Parse("B3C2D1E0-4F56-7A89-BC01-2D3E4F506172"), // global settings (the builder configuration's name)
        Guid.Parse("A27B1F0C-9D23-4B41-B0AB-1F6F1E6D7C92"), // presentation models (ReportBuilderTree)
        Guid.Parse("6e80788b-9ac9-441f-a82a-4038ccdf91b5"), // report builder configuration and templates
    ];

    /// <summary>
    /// Template key passed in every build request; the program names a non-package document from
    /// this template's caption.
    /// </summary>
    private const string RouteCard = "5b1e0c3a-7f2d-4c61-9a8e-3d4f5a6b7c80";

    /// <summary>
    /// Package path: build as a package, read the one result, preview it singly and as a zip, save
    /// it into the package object, then stop the session.
    /// </summary>
    [Fact]
    public async Task PackageIsBuiltPreviewedSavedAndStopped()
    {
        (HttpClient user, PlmData plm, int technology) = await Technology();
        // The package object is linked to the technology, and its id is passed as
        // documentsPackageId.
        int package = await plm.Object("Комплект ТД", "KTD");
        await plm.Link(technology, package, "Комплект ТД");

        string id = await Build(user, new { technologyId = technology, documentsPackageId = package, parameters = new { generatePackage = true, templates = new[] { new { key = RouteCard } } } });
        // One PDF is expected, named after the package object, since a package build exports only
        // its combined report.
        string pdf = plm.Name("KTD") + ".pdf";
        Assert.Equal([pdf], await (await Post(user, id, "get-result", new { })).Content.ReadFromJsonAsync<string[]>());
        HttpResponseMessage preview = await user.PostAsync($"/api/documentation/builder/sessions/{id}/get-preview", new StringContent(pdf, null, "text/plain"));
        Assert.StartsWith("%PDF", await preview.Content.ReadAsStringAsync());
        // The all-previews zip must hold exactly the one PDF entry.
        using var previews = new ZipArchive(await (await Post(user, id, "get-all-previews", new { })).Content.ReadAsStreamAsync());
        Assert.Equal(pdf, Assert.Single(previews.Entries).Name);
        // A save is expected to return log entries, one of whose messages says something was
        // created.
        HttpResponseMessage saved = await Post(user, id, "save", new { packageId = package, fileFormats = 3 });
        Assert.Equal(HttpStatusCode.OK, saved.StatusCode);
        Assert.Contains(await saved.Content.ReadFromJsonAsync<JsonElement[]>(), entry => entry.GetProperty("message").GetString().Contains("was created"));

        // After stop, the session id is unknown, so get-state answers NotFound.
        Assert.Equal(HttpStatusCode.OK, (await Post(user, id, "stop", new { })).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await Post(user, id, "get-state", new { })).StatusCode);
    }

    /// <summary>
    /// Refusals: an unknown session, saving into a non-package object, saving a single build, a
    /// preview name outside the session, and a build on an object that is not a technology.
    /// </summary>
    [Fact]
    public async Task BuildRequestsAreRefused()
    {
        (HttpClient user, PlmData plm, int technology) = await Technology();
        int operation = await plm.Object("Операция", "015");

        // A fresh random id matches no session.
        Assert.Equal(HttpStatusCode.NotFound, (await Post(user, Guid.NewGuid().ToString(), "get-state", new { })).StatusCode);
        int package = await plm.Object("Комплект ТД", "KTD");
        await plm.Link(technology, package, "Комплект ТД");
        string single = await Build(user, new { technologyId = technology, parameters = new { templates = new[] { new { key = RouteCard } } } });
        // The technology id is given as packageId, and the save answers NotFound.
        Assert.Equal(HttpStatusCode.NotFound, (await Post(user, single, "save", new { packageId = technology, fileFormats = 1 })).StatusCode);
        // A real package id still fails here, because this session was built without
        // generatePackage.
        HttpResponseMessage save = await Post(user, single, "save", new { packageId = package, fileFormats = 1 });
        Assert.Equal("Saving reports that are not built as a package is not supported.", (await save.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("detail").GetString());
        // A preview name with a parent-folder part is answered with NotFound, like an unknown
        // file.
        HttpResponseMessage preview = await user.PostAsync($"/api/documentation/builder/sessions/{single}/get-preview", new StringContent("../other.pdf", null, "text/plain"));
        Assert.Equal(HttpStatusCode.NotFound, preview.StatusCode);
        // An operation id in technologyId still starts a session; the failure shows only in its
        // log entries and in get-result answering NotFound.
        string wrong = await Build(user, new { technologyId = operation, parameters = new { templates = new[] { new { key = RouteCard } } } });
        JsonElement state = await (await Post(user, wrong, "get-state", new { })).Content.ReadFromJsonAsync<JsonElement>();
        Assert.Contains(state.GetProperty("logEntries").EnumerateArray(), entry => entry.GetProperty("message").GetString().StartsWith("The technology was not found."));
        Assert.Equal(HttpStatusCode.NotFound, (await Post(user, wrong, "get-result", new { })).StatusCode);
    }

    /// <summary>
    /// Copies the three input files from the server's prepared session folder into a new temporary
    /// folder, then runs the program three times: without --repositoryPath, with an empty token,
    /// and fully.
    /// </summary>
    [Fact]
    public async Task ProgramBuildsOnAFolderTheServerPrepared()
    {
        (HttpClient user, PlmData plm, int technology) = await Technology();
        string id = await Build(user, new { technologyId = technology, parameters = new { templates = new[] { new { key = RouteCard } } } });
        // The prepared folder is named by the session id in its "n" form, with no dashes.
        string prepared = Path.Combine(Welletec.VerticalEnvironment.TemporaryPath, "Documentation", Guid.Parse(id).ToString("n"));
        string folder = Directory.CreateTempSubdirectory("j20-").FullName;
        foreach (string name in new[] { "report_builder_context.json", "presentation_model.json", "builder_configuration.json" })
        {
            File.Copy(Path.Combine(prepared, name), Path.Combine(folder, name));
        }

        // The bearer token is taken from the ivanov client's Authorization header.
        string token = (await fixture.Server.ClientFor("ivanov")).DefaultRequestHeaders.Authorization.Parameter;
        (string missingOut, string missingError) = await Run(token, "--serverIdentifier", "vertical-server");
        (string noTokenOut, string noTokenError) = await Run("", "--repositoryPath", folder, "--serverIdentifier", "vertical-server");
        (string output, string error) = await Run(token, "--repositoryPath", folder, "--serverIdentifier", "vertical-server");

        // The program writes the missing-parameter message to standard error and nothing to
        // standard output; Trim drops the line break WriteLineAsync adds.
        Assert.Equal(("", "Parameter --repositoryPath is not set or is set incorrectly."), (missingOut, missingError.Trim()));
        // The access token is taken from the environment only.
        Assert.Equal(("", "Parameter WELLETEC_ACCESS_TOKEN is not set or is set incorrectly."), (noTokenOut, noTokenError.Trim()));
        // A full run must write nothing to standard error, because any failure would be caught and
        // printed there.
        Assert.Equal("", error);
        // Every non-empty output line is one JSON log entry that must parse and carry a message
        // property.
        Assert.All(output.Split('\n', StringSplitOptions.RemoveEmptyEntries), line => JsonDocument.Parse(line).RootElement.GetProperty("message"));
        // table_of_contents.json is written only after all exports finish, so fileNames is
        // complete.
        JsonElement contents = JsonDocument.Parse(File.ReadAllText(Path.Combine(folder, "table_of_contents.json"))).RootElement;
        // The names are sorted so the assertion does not depend on export order.
        string[] files = contents.GetProperty("documents")[0].GetProperty("fileNames").EnumerateArray().Select(name => name.GetString()).Order().ToArray();
        // No package id was given, so each name is the template caption, a space and the
        // technology's name, exported as both pdf and vrp.
        Assert.Equal([$"Маршрутная карта {plm.Name("TP")}.pdf", $"Маршрутная карта {plm.Name("TP")}.vrp"], files);
        // complect_essentials.dat is written next to the table of contents.
        Assert.True(File.Exists(Path.Combine(folder, "complect_essentials.dat")));
    }

    /// <summary>
    /// Prepares the settings and a technology; it returns the ivanov client, the PlmData and the
    /// technology id.
    /// </summary>
    private async Task<(HttpClient User, PlmData Plm, int Technology)> Technology()
    {
        // The server's start gives its children the common server in WELLETEC_CAS_URL; other tests' servers in this
        // process name their own stand-ins, so the fixture's is named again.
        Environment.SetEnvironmentVariable("WELLETEC_CAS_URL", fixture.StandIn.Address);
        // Settings actions run as admin; the builds that follow run as ivanov.
        HttpClient admin = await fixture.Server.ClientFor("admin");
        foreach (Guid action in Settings)
        {
            Assert.Equal(TechProcessState.Succeed, await ModelServer.RunAction(admin, action));
        }

        // "builder" is passed to PlmData.Create, and plm.Name gives back the made-up names used in
        // the assertions.
        var plm = await PlmData.Create(fixture, "builder");
        int technology = await plm.Object("Технология", "TP", "Техпроцесс");
        // Two operations are linked through "Операции технологии", so the route card has
        // operations to list.
        await plm.Link(technology, await plm.Object("Операция", "005", "Токарная"), "Операции технологии");
        await plm.Link(technology, await plm.Object("Операция", "010", "Фрезерная"), "Операции технологии");
        return (await fixture.Server.ClientFor("ivanov"), plm, technology);
    }

    /// <summary>
    /// Starts a build session and reads its state until the child process ends; returns the session id.
    /// </summary>
    private static async Task<string> Build(HttpClient user, object context)
    {
        // The start response's id property is the session id used in every later call.
        HttpResponseMessage started = await user.PostAsJsonAsync("/api/documentation/builder/sessions/start", context);
        string id = (await started.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("id").GetString();
        // Polls at most 300 times, 100 ms apart, about 30 seconds in all; after that the id is
        // returned even if the build is still running.
        for (int i = 0; i < 300; i++)
        {
            JsonElement state = await (await Post(user, id, "get-state", new { })).Content.ReadFromJsonAsync<JsonElement>();
            // Any state other than InProgress, success or failure, ends the wait.
            if ((TechProcessState)state.GetProperty("state").GetInt32() != TechProcessState.InProgress)
            {
                return id;
            }

            await Task.Delay(100);
        }

        return id;
    }

    /// <summary>
    /// Posts a JSON body to the named method of a session.
    /// </summary>
    private static Task<HttpResponseMessage> Post(HttpClient user, string id, string method, object body) =>
        user.PostAsJsonAsync($"/api/documentation/builder/sessions/{id}/{method}", body);

    /// <summary>
    /// Runs the report builder from the test output, as the server does, with the common server the server's start names
    /// and the access token in the environment.
    /// </summary>
    private static async Task<(string Output, string Error)> Run(string token, params string[] arguments)
    {
        // The builder executable is expected beside the test output, started with the given
        // arguments.
        var start = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "Welletec.Vertical.Reports.Builder"), arguments)
        {
            RedirectStandardOutput = true, RedirectStandardError = true,
        };
        // An empty token is still set, and the program treats an empty variable the same as a
        // missing one.
        start.Environment["WELLETEC_ACCESS_TOKEN"] = token;
        using Process process = Process.Start(start);
        // Standard error is drained alongside standard output, so neither full pipe can block the
        // child process.
        Task<string> error = process.StandardError.ReadToEndAsync();
        string output = await process.StandardOutput.ReadToEndAsync();
        await process.WaitForExitAsync();
        return (output, await error);
    }
}
