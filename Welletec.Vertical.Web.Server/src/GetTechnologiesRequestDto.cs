/*
 * Request body holding a single filterName string for a technologies lookup.
 */
namespace Welletec.Vertical.Web.Server;

public class GetTechnologiesRequestDto
{
    [JsonPropertyName("filterName")]
    public string FilterName { get; set; } = string.Empty;
}
