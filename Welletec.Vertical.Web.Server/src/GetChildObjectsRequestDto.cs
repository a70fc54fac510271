/*
 * Request body holding a single filter string for child objects.
 */
namespace Welletec.Vertical.Web.Server;

public class GetChildObjectsRequestDto
{
    [JsonPropertyName("filter")]
    public string Filter { get; set; } = string.Empty;
}
