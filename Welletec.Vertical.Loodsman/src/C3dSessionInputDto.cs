using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Сеанс просмотра трёхмерных моделей
/// </summary>
public class C3dSessionInputDto
{
    /// <summary>
    /// Идентификатор сеанса
    /// </summary>
    [JsonPropertyName("uuid")]
    public string Uuid { get; set; } = string.Empty;

    /// <summary>
    /// Убрать из сеанса модели, не перечисленные в Models
    /// </summary>
    [JsonPropertyName("withCleaning")]
    public bool WithCleaning { get; set; }

    /// <summary>
    /// Адреса моделей вида local://&lt;base64 имени базы&gt;/&lt;id&gt;.c3d
    /// </summary>
    [JsonPropertyName("models")]
    public List<string> Models { get; set; } = new();
}
