using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// A checkout as the PLM keeps it: its name, description, creation date and the object it was made on (0 if none).
/// </summary>
public class CheckOutInfoOutputDto
{
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("description")]
    public string Description { get; set; } = string.Empty;

    [JsonPropertyName("date")]
    public DateTime Date { get; set; }

    [JsonPropertyName("objectId")]
    public int ObjectId { get; set; }
}
