using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Web;

/// <summary>
/// Группирующий объект
/// </summary>
public class AddObjectsGatheringRequestDto
{
    /// <summary>
    /// Идентификатор типа связей вида отношения
    /// </summary>
    [JsonPropertyName("linkTypeId")]
    public int LinkTypeId { get; set; }

    /// <summary>
    /// Действия с атрибутами перенесенных объектов после группировки
    /// </summary>
    [JsonPropertyName("gatheringAction")]
    public int GatheringAction { get; set; }

    /// <summary>
    /// Перечень имён атрибутов для действия с атрибутами перенесенных объектов после группировки
    /// </summary>
    [JsonPropertyName("attributesNames")]
    public List<string> AttributesNames { get; set; }

    /// <summary>
    /// Полный путь созданного группирующего объекта в построенной структуре лежащих внутри него объектов, который будет получен путем передвижения от головного объекта.
    /// Если полный путь оставить пустым, то будет осуществлен поиск первого подходящие варианта
    /// </summary>
    [JsonPropertyName("targetGatheringPath")]
    public List<int> TargetGatheringPath { get; set; }

    /// <summary>
    /// Перечень связей между объектами для группировки
    /// </summary>
    [JsonPropertyName("sourceLinks")]
    public List<LinkWithGatheringPathDto> SourceLinks { get; set; } = new List<LinkWithGatheringPathDto>();
}
