using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;
/// <summary>
/// Параметры метода KillVersions
/// </summary>
public class KillVersionsInputDto
{
    /// <summary>
    /// Перечень идентификаторов объектов, которые следует удалить
    /// </summary>
    [JsonPropertyName("ids")]
    public ICollection<int> Ids { get; set; }

    /// <summary>
    /// Параметры "гашения"
    /// </summary>
    [JsonPropertyName("parameters")]
    public int Parameters { get; set; }
}
