/*
 * Request body holding one integer id from the JSON property id.
 */
namespace Welletec.Vertical.Web.Server;

public class IdentifiableEntityRequestDto
{
    [JsonPropertyName("id")]
    public int Id { get; set; }
}
