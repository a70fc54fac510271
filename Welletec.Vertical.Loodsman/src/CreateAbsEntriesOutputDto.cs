using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Выходные параметры метода CreateAbsEntries
/// </summary>
public class CreateAbsEntriesOutputDto
{
    /// <summary>
    /// Идентификатор связи с составными частями
    /// </summary>
    [JsonPropertyName("targetLinkId")]
    public int TargetLinkId { get; set; }
}
