/*
 * Adds report template links and hides the base designations with extended ones under the same
 * JSON name.
 */
namespace Welletec.Vertical.Web.Server;

public class TechDocumentsPackageParametersExDto : TechDocumentsPackageParametersDto
{
    [JsonPropertyName("templates")]
    public List<TechReportTemplateLinkExDto> Templates { get; set; } = new();

    [JsonPropertyName("designations")]
    public new List<TechDocumentDesignationExDto> Designations { get; set; } = new();
}
