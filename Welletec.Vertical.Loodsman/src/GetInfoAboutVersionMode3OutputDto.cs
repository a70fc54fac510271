using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Значение атрибута версии объекта (режим 3)
/// </summary>
public class GetInfoAboutVersionMode3OutputDto
{
    [JsonPropertyName("id")]
    public int Id { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("value")]
    public string? Value { get; set; }

    /// <summary>
    /// Значение в базовой единице измерения
    /// </summary>
    [JsonPropertyName("baseValue")]
    public string? BaseValue { get; set; }

    [JsonPropertyName("idUnit")]
    public string? IdUnit { get; set; }

    [JsonPropertyName("location")]
    public string Location { get; set; } = string.Empty;
}
