using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Names a checkout in a database.
/// </summary>
public class CheckOutInDbInputDto
{
    [JsonPropertyName("checkOutName")]
    public string CheckOutName { get; set; } = string.Empty;

    [JsonPropertyName("dbName")]
    public string DbName { get; set; } = string.Empty;
}
