namespace Welletec.Vertical.Web.Server.DataTransferObjects;

/// <summary>
///     Запрос создания версии объекта в вариативной технологии
/// </summary>
public class CreateVersionInVariativesRequestDto : CreateVersionRequestDto
{
    /// <summary>
    ///     Идентификатор объекта
    /// </summary>
    [JsonPropertyName("objectId")]
    public int ObjectId { get; set; }

    /// <summary>
    ///     Способ создания версии прототипа (RootVariativeVersionCreationType)
    /// </summary>
    [JsonPropertyName("rootVersionCreationType")]
    public int? RootVersionCreationType { get; set; }

    /// <summary>
    ///     Способ создания версии объекта (VariativeVersionCreationType)
    /// </summary>
    [JsonPropertyName("versionCreationType")]
    public int? VersionCreationType { get; set; }
}
