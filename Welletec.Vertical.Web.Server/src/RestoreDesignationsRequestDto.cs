/*
 * Request body naming the documents package whose designations are restored.
 */
namespace Welletec.Vertical.Web.Server;

public class RestoreDesignationsRequestDto
{
    [JsonPropertyName("documentsPackageId")]
    public int DocumentsPackageId { get; set; }
}
