using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core;

/// <summary>
/// Состояние объекта в динамическом режиме
/// </summary>
public class TechObjectDynamicStatusDto
{
    /// <summary>
    /// Получает или задает признак соответствия правилу
    /// </summary>
    [JsonPropertyName("satisfiesDynamicRule")]
    public bool SatisfiesDynamicRule { get; set; }

    /// <summary>
    /// Получает или задает идентификаторы версий
    /// </summary>
    [JsonPropertyName("versionIds")]
    public List<int> VersionIds { get; set; } = new();

    /// <summary>
    /// Получает или задает версии
    /// </summary>
    [JsonPropertyName("versions")]
    public List<string> Versions { get; set; } = new();
}
