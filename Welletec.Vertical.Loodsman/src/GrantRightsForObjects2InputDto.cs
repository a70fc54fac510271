using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Входные параметры метода GrantRightsForObjects2
/// </summary>
public class GrantRightsForObjects2InputDto
{
    /// <summary>
    /// Перечень объектов для которых выполняется назначение прав
    /// </summary>
    [JsonPropertyName("objects")]
    public List<GrantRightsItemDto> Objects { get; set; } = new List<GrantRightsItemDto>();
}
