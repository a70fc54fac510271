using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;

/// <summary>
/// Файлы одной из запрошенных версий, в порядке запроса
/// </summary>
public class GetInfoAboutVersionsMode7OutputDto
{
    [JsonPropertyName("fileInfoCollection")]
    public List<GetInfoAboutVersionMode7OutputDto> FileInfoCollection { get; set; } = new();
}
