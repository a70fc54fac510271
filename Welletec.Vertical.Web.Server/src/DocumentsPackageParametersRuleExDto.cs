/*
 * Replaces the rule's parameters with the extended parameters type under the same JSON name.
 */
namespace Welletec.Vertical.Web.Server;

public class DocumentsPackageParametersRuleExDto : DocumentsPackageParametersRuleDto
{
    [JsonPropertyName("parameters")]
    public new TechDocumentsPackageParametersExDto Parameters { get; set; } = new();
}
