/*
 * Hides the base rule list with a list of extended rules under the same JSON name.
 */
namespace Welletec.Vertical.Web.Server;

public class DocumentationParametersExDto : DocumentationParametersDto
{
    [JsonPropertyName("documentsPackageDefaultParameters")]
    public new List<DocumentsPackageParametersRuleExDto> DocumentsPackageDefaultParameters { get; set; } = new();
}
