namespace Welletec.Vertical.Web.Server.Documentation;

/// <summary>
///     Запрос поиска шаблона ТД: сначала по ключу, затем по имени
/// </summary>
public class FindDocumentationTemplateRequestDto
{
    /// <summary>
    ///     Ключ шаблона
    /// </summary>
    [JsonPropertyName("key")]
    public Guid? Key { get; set; }

    /// <summary>
    ///     Имя шаблона
    /// </summary>
    [JsonPropertyName("name")]
    public string? Name { get; set; }
}
