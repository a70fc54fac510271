/*
 * Request body holding a list of integer ids, empty by default.
 */
namespace Welletec.Vertical.Web.Server;

public class IdentifiableEntitiesListRequestDto
{
    [JsonPropertyName("ids")]
    public List<int> Ids { get; set; } = new();
}
