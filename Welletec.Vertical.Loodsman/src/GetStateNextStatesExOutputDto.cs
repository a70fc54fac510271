using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Состояние, в которое может перейти версия объекта
/// </summary>
public class GetStateNextStatesExOutputDto
{
    [JsonPropertyName("idState")]
    public int IdState { get; set; }
}
