namespace Welletec.Vertical.Web.Server.DataTransferObjects;

/// <summary>
///     Результат создания версии объекта в вариативной технологии
/// </summary>
public class CreateVersionInVariativesResponseDto : CreateVersionResponseDto
{
    /// <summary>
    ///     Прототип
    /// </summary>
    [JsonPropertyName("prototype")]
    public TechObjectDto Prototype { get; set; }

    /// <summary>
    ///     Созданные варианты
    /// </summary>
    [JsonPropertyName("createdVariants")]
    public List<TechObjectDto> CreatedVariants { get; set; } = new();

    /// <summary>
    ///     Пропущенные объекты
    /// </summary>
    [JsonPropertyName("skippedObjects")]
    public List<TechObjectDto> SkippedObjects { get; set; } = new();

    /// <summary>
    ///     Объекты, версию которых создать не удалось
    /// </summary>
    [JsonPropertyName("failedObjects")]
    public List<TechObjectDto> FailedObjects { get; set; } = new();
}
