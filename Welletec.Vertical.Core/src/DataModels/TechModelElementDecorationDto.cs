using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core.DataModels;

/// <summary>
/// Оформление элемента модели
/// </summary>
public class TechModelElementDecorationDto
{
    /// <summary>
    /// Получает или задает иконку в base64
    /// </summary>
    [JsonPropertyName("icon")]
    public byte[]? Icon { get; set; }

    /// <summary>
    /// Получает или задает признак жирного начертания
    /// </summary>
    [JsonPropertyName("isBold")]
    public bool IsBold { get; set; }

    /// <summary>
    /// Получает или задает признак курсивного начертания
    /// </summary>
    [JsonPropertyName("isItalic")]
    public bool IsItalic { get; set; }

    /// <summary>
    /// Получает или задает цвет шрифта
    /// </summary>
    [JsonPropertyName("foreground")]
    public string Foreground { get; set; } = string.Empty;
}
