/*
 * Pairs a documents package id with a designation session action value.
 */
namespace Welletec.Vertical.Web.Server;

public class DesignationsSessionParametersDto
{
    [JsonPropertyName("documentsPackageId")]
    public int DocumentsPackageId { get; set; }

    [JsonPropertyName("action")]
    public DesignationSessionAction Action { get; set; }
}
