namespace Welletec.Vertical.Web.Server.Profiles;

/// <summary>
///     Запрос на создание комплекта ТД для техпроцесса
/// </summary>
public class DocumentationPackageCreateRequestDto
{
    /// <summary>
    ///     Идентификатор техпроцесса
    /// </summary>
    [JsonPropertyName("technologyId")]
    public int TechnologyId { get; set; }

    /// <summary>
    ///     Значение ключевого атрибута (имя) создаваемого комплекта
    /// </summary>
    [JsonPropertyName("packageKeyAttribute")]
    public string PackageKeyAttribute { get; set; } = string.Empty;

    /// <summary>
    ///     Параметры комплекта ТД
    /// </summary>
    [JsonPropertyName("parameters")]
    public TechDocumentsPackageParametersDto Parameters { get; set; } = new();
}
