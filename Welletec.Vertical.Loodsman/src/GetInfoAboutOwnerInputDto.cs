using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Идентификаторы версий, для которых запрашиваются сведения о создателе
/// </summary>
public class GetInfoAboutOwnerInputDto
{
    [JsonPropertyName("idsVersion")]
    public List<int> IdsVersion { get; set; } = new();
}
