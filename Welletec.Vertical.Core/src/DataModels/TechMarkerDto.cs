using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core.DataModels;

/// <summary>
/// Маркер элемента модели
/// </summary>
public class TechMarkerDto
{
    /// <summary>
    /// Получает или задает идентификатор типа маркера
    /// </summary>
    [JsonPropertyName("markerTypeId")]
    public int MarkerTypeId { get; set; }

    /// <summary>
    /// Получает или задает значение (bool, int, double, string или byte[])
    /// </summary>
    [JsonPropertyName("value")]
    public object? Value { get; set; }
}
