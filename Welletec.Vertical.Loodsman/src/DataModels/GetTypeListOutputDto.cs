using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman.DataModels;

/// <summary>
/// Object type of the database
/// </summary>
public class GetTypeListOutputDto
{
    /// <summary>
    /// Type id
    /// </summary>
    [JsonPropertyName("id")]
    public int Id { get; set; }

    /// <summary>
    /// Type name
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// 1 for a document type
    /// </summary>
    [JsonPropertyName("isDocument")]
    public int IsDocument { get; set; }
}
