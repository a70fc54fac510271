/*
 * Describes one rule: a template flag, a list of technology type names and package parameters.
 */
namespace Welletec.Vertical.Web.Server;

public class DocumentsPackageParametersRuleDto
{
    [JsonPropertyName("isTemplate")]
    public bool IsTemplate { get; set; }

    [JsonPropertyName("techonlogyTypes")]
    public List<string> TechonlogyTypes { get; set; } = new();

    [JsonPropertyName("parameters")]
    public TechDocumentsPackageParametersDto Parameters { get; set; } = new();
}
