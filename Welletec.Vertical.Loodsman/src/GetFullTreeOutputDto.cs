using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Строка полной структуры объекта
/// </summary>
public class GetFullTreeOutputDto
{
    [JsonPropertyName("idParent")]
    public int IdParent { get; set; }

    [JsonPropertyName("idLink")]
    public int IdLink { get; set; }
}
