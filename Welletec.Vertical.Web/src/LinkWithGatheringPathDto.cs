using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Web;

/// <summary>
/// Связь для группировки с путем в структуре группирующего объекта
/// </summary>
public class LinkWithGatheringPathDto
{
    /// <summary>
    /// Идентификатор связи
    /// </summary>
    [JsonPropertyName("linkId")]
    public int LinkId { get; set; }

    /// <summary>
    /// Пути объекта связи в построенной структуре группирующего объекта
    /// </summary>
    [JsonPropertyName("sourceGatheringPath")]
    public List<List<int>> SourceGatheringPath { get; set; } = new List<List<int>>();
}
