/*
 * Package id and file formats; JSON must supply both, so the Pdf default only applies in code.
 */
namespace Welletec.Vertical.Web.Server;

public class SaveReportBuilderSessionResultDto
{
    [JsonPropertyName("packageId")]
    [JsonRequired]
    public int PackageId { get; set; }

    [JsonPropertyName("fileFormats")]
    [JsonRequired]
    public ReportSavingFileFormats FileFormats { get; set; } = ReportSavingFileFormats.Pdf;
}
