using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Значение текстового атрибута в виде простого текста
/// </summary>
public class TextPlainValueOutputDto
{
    [JsonPropertyName("textPlainValue")]
    public string TextPlainValue { get; set; } = string.Empty;
}
