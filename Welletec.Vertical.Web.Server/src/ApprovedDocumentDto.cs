/*
 * Bundles a main object, its technology object and a template repository entry.
 */
namespace Welletec.Vertical.Web.Server;

public class ApprovedDocumentDto
{
    /// <summary>
    /// All three are nullable; absent JSON properties stay null.
    /// </summary>
    [JsonPropertyName("mainObject")]
    public TechObjectDto? MainObject { get; set; }

    [JsonPropertyName("mainObjectTechnology")]
    public TechObjectDto? MainObjectTechnology { get; set; }

    [JsonPropertyName("template")]
    public TechReportTemplatesRepositoryEntryDto? Template { get; set; }
}
