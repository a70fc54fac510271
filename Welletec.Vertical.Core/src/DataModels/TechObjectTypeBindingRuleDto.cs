using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core.DataModels;

/// <summary>
/// Правило привязки типа объекта
/// </summary>
public class TechObjectTypeBindingRuleDto
{
    /// <summary>
    /// Получает или задает группу
    /// </summary>
    [JsonPropertyName("group")]
    public string Group { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает понятие
    /// </summary>
    [JsonPropertyName("concept")]
    public string Сoncept { get; set; } = string.Empty;
}
