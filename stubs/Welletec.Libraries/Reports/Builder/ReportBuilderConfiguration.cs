// Stand-in for the maker's outside report engine (namespace Welletec.Reports.Builder): the builder
// configuration an administrator keeps in the profile.

using System.Text.Json;

namespace Welletec.Reports.Builder;

/// <summary>
/// Settings of the report builder; read from a JSON object with these member names (any case).
/// </summary>
public class ReportBuilderConfiguration
{
    private static readonly JsonSerializerOptions _JsonOptions = new() { PropertyNameCaseInsensitive = true };

    /// <summary>
    /// The decimal separator of the numbers a build writes.
    /// </summary>
    public string NumberDecimalSeparator { get; set; } = ",";

    /// <summary>
    /// The text format of object names ("S" or "S1"; empty for the plain one).
    /// </summary>
    public string ObjectOutputFormat { get; set; } = string.Empty;

    public bool PrintReplacementObjects { get; set; }

    public string EnterpriseCode { get; set; } = string.Empty;

    public string Enterprise { get; set; } = string.Empty;

    public int ExportImagesDpi { get; set; } = 300;

    public bool ExportImagesInBlackWhite { get; set; }

    /// <summary>
    /// Reads the configuration; an empty text gives the defaults.
    /// </summary>
    public static ReportBuilderConfiguration FromJson(string json) =>
        string.IsNullOrWhiteSpace(json) ? new() : JsonSerializer.Deserialize<ReportBuilderConfiguration>(json, _JsonOptions) ?? new();
}
