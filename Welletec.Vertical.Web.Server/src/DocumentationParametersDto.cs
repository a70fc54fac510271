/*
 * Holds the package name source, report file format and default parameter rules for documentation.
 */
namespace Welletec.Vertical.Web.Server;

public class DocumentationParametersDto
{
    [JsonPropertyName("documentationPackageNameSource")]
    public DocumentationPackageNameSources DocumentationPackageNameSource { get; init; }

    /// <summary>
    /// Pdf unless JSON supplies another value; init-only, so it is set only during object
    /// initialization.
    /// </summary>
    [JsonPropertyName("reportSavingFileFormat")]
    public ReportSavingFileFormats ReportSavingFileFormat { get; init; } = ReportSavingFileFormats.Pdf;

    [JsonPropertyName("documentsPackageDefaultParameters")]
    public List<DocumentsPackageParametersRuleDto> DocumentsPackageDefaultParameters { get; set; } = new();
}
