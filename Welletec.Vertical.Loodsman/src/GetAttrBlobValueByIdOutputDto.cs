using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Значение двоичного атрибута
/// </summary>
public class GetAttrBlobValueByIdOutputDto
{
    /// <summary>
    /// Данные в base64
    /// </summary>
    [JsonPropertyName("data")]
    public string Data { get; set; } = string.Empty;
}
