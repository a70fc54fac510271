/*
 * Exercises the reference-data routes over HTTP on the shared ModelServer collection fixture. One
 * test walks a fixed table of routes and their file names. Each route must answer 200 with a
 * Content-Disposition naming its file and a body whose text equals that file under DataFiles, and
 * the body must parse as a non-empty JSON array. A second test uses an unauthenticated client to
 * show the routes need no token but turn away a body that is not JSON.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using Xunit;

namespace Welletec.Vertical.Tests.Web;

/// <summary>
/// The reference-data routes send their data files (./DataFiles beside the server) and the units directory.
/// </summary>
[Collection(nameof(ModelServer))]
public class ReferenceDataTests(ModelServer fixture)
{
    /// <summary>
    /// Each entry pairs a route under /api/reference-data/ with the file name its response must
    /// carry and whose text it must match; adding a route here means its file must exist in the
    /// test's DataFiles folder too.
    /// </summary>
    static readonly (string Route, string File)[] Files =
    [
        ("angles/get-all", "AngleTolerances.json"),
        ("angles/get-preferred-rows", "AnglePreferredRows.json"),
        ("dimensions/get-all", "DimensionTolerances.json"),
        ("dimensions/get-preferred-rows", "DimensionPreferredRows.json"),
        ("geometrical-tolerances/get-all", "GeometricalTolerances.json"),
        ("geometrical-tolerances/get-characteristics", "GeometricalCharacteristics.json"),
        ("roughness/get-all", "Roughness.json"),
        ("threads/get-all", "Threads.json"),
        ("threads/get-deviations", "ThreadDeviations.json"),
        ("threads/get-engagement-lengths", "ThreadEngagementLengths.json"),
        ("threads/tolerances/get-all", "ThreadTolerances.json"),
        ("threads/tolerances/get-masks", "ThreadToleranceMasks.json"),
    ];

    [Fact]
    public async Task EveryRouteSendsTheRowsOfItsFile()
    {
        // An authenticated client is used here, although the second test shows these routes also
        // answer without a token.
        HttpClient client = await fixture.Server.ClientFor("ivanov");

        // The measurements route is outside the file table: its body is checked for a known
        // measure name rather than against a file.
        JsonElement measurements = await (await client.PostAsJsonAsync("/api/reference-data/measurements/get-all", new { })).Content.ReadFromJsonAsync<JsonElement>();
        Assert.Contains(measurements.GetProperty("measures").EnumerateArray(), measure => measure.GetProperty("name").GetString() == "Длина");

        foreach ((string route, string file) in Files)
        {
            HttpResponseMessage response = await client.PostAsJsonAsync($"/api/reference-data/{route}", new { });

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // The Content-Disposition header must name exactly the table's file, so a renamed data
            // file fails here before the body is compared.
            Assert.Equal(file, response.Content.Headers.ContentDisposition.FileName);
            string sent = await response.Content.ReadAsStringAsync();
            // The path is relative to the test run's working directory, so the comparison is
            // against the copy beside the test binaries, and the match must be exact text, not
            // equivalent JSON.
            Assert.Equal(File.ReadAllText(Path.Combine("DataFiles", file)), sent);
            // Guards against an empty array, which would pass the text comparison if the file
            // itself were empty.
            Assert.NotEmpty(JsonDocument.Parse(sent).RootElement.EnumerateArray());
        }
    }

    [Fact]
    public async Task RoutesAreAnonymousButTakeOnlyJson()
    {
        // CreateClient sends no token, so a 200 below shows the route is open to anonymous
        // callers.
        HttpClient client = fixture.Server.CreateClient();

        // The same route with a text/plain body must be rejected with 415 while an empty JSON
        // object is accepted, so the content-type check runs even without authentication.
        HttpResponseMessage plain = await client.PostAsync("/api/reference-data/roughness/get-all", new StringContent("Ra", Encoding.UTF8, "text/plain"));
        HttpResponseMessage json = await client.PostAsJsonAsync("/api/reference-data/roughness/get-all", new { });

        Assert.Equal(HttpStatusCode.UnsupportedMediaType, plain.StatusCode);
        Assert.Equal(HttpStatusCode.OK, json.StatusCode);
    }
}
