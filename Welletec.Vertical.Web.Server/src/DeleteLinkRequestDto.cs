/*
 * Request body holding one filter string from the JSON property filter.
 */
namespace Welletec.Vertical.Web.Server;

public class DeleteLinkRequestDto
{
    [JsonPropertyName("filter")]
    public string Filter { get; set; } = string.Empty;
}
