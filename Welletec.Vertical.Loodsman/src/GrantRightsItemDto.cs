using System.Text.Json.Serialization;

namespace Welletec.Vertical.Loodsman;
/// <summary>
/// Объект, для которого выполняется назначение прав
/// </summary>
public class GrantRightsItemDto
{
    /// <summary>
    /// Идентификатор версии объекта
    /// </summary>
    [JsonPropertyName("versionId")]
    public int VersionId { get; set; }

    /// <summary>
    /// Идентификатор субъекта для режима доступа
    /// </summary>
    [JsonPropertyName("subjectId")]
    public int SubjectId { get; set; }

    /// <summary>
    /// Тип субъекта для режима доступа. Параметр определяет, как следует интерпретировать значение параметра subjectID
    /// </summary>
    [JsonPropertyName("subjectType")]
    public int SubjectType { get; set; }

    /// <summary>
    /// Режим доступа
    /// </summary>
    [JsonPropertyName("access")]
    public int Access { get; set; }
}
