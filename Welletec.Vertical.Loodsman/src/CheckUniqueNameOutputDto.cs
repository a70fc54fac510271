using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Версия объекта с заданными типом и обозначением
/// </summary>
public class CheckUniqueNameOutputDto
{
    [JsonPropertyName("idVersion")]
    public int IdVersion { get; set; }
}
