/*
 * Request body holding one action Guid from the JSON property actionId.
 */
namespace Welletec.Vertical.Web.Server;

public class AdministrationActionsRequestDto
{
    [JsonPropertyName("actionId")]
    public Guid ActionId { get; set; }
}
