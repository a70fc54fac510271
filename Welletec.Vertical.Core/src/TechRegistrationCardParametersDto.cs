using System;
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core;

/// <summary>
/// Параметры регистрационной карточки
/// </summary>
public class TechRegistrationCardParametersDto
{
    /// <summary>
    /// Получает или задает идентификатор семейства основного объекта
    /// </summary>
    [JsonPropertyName("mainObjectFamilyId")]
    public int MainObjectFamilyId { get; set; }

    /// <summary>
    /// Получает или задает ключ шаблона
    /// </summary>
    [JsonPropertyName("templateKey")]
    public Guid TemplateKey { get; set; }

    /// <summary>
    /// Получает или задает наименование шаблона
    /// </summary>
    [JsonPropertyName("templateName")]
    public string TemplateName { get; set; } = string.Empty;
}
