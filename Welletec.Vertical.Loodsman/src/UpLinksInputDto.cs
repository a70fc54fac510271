using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Several link edits sent at once.
/// </summary>
public class UpLinksInputDto
{
    [JsonPropertyName("objectsData")]
    public List<UpLinkInputDto> ObjectsData { get; set; } = new();
}
