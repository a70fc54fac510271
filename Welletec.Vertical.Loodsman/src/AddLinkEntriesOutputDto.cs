using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// A link entry created by AddLinkEntries.
/// </summary>
public class AddLinkEntriesOutputDto
{
    [JsonPropertyName("linkEntryId")]
    public int LinkEntryId { get; set; }
}
