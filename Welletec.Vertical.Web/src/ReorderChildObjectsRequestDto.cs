/*
 * Request body holding one filter string, left empty when the JSON omits it.
 */
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Web;

public class ReorderChildObjectsRequestDto
{
    [JsonPropertyName("filter")]
    public string Filter { get; set; } = string.Empty;
}
