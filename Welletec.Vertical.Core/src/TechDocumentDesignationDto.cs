using System;
using System.Text.Json.Serialization;

namespace Welletec.Vertical.Core;

/// <summary>
/// Обозначение документа
/// </summary>
public class TechDocumentDesignationDto
{
    /// <summary>
    /// Получает или задает идентификатор семейства основного объекта
    /// </summary>
    [JsonPropertyName("mainObjectFamilyId")]
    public int MainObjectFamilyId { get; set; }

    /// <summary>
    /// Получает или задает наименование основного объекта
    /// </summary>
    [JsonPropertyName("mainObjectName")]
    public string MainObjectName { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает идентификатор технологии основного объекта
    /// </summary>
    [JsonPropertyName("mainObjectTechnologyId")]
    public int MainObjectTechnologyId { get; set; }

    /// <summary>
    /// Получает или задает отображаемое наименование технологии основного объекта
    /// </summary>
    [JsonPropertyName("mainObjectTechnologyDisplayName")]
    public string MainObjectTechnologyDisplayName { get; set; } = string.Empty;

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

    /// <summary>
    /// Получает или задает обозначение документа
    /// </summary>
    [JsonPropertyName("documentDesignation")]
    public string DocumentDesignation { get; set; } = string.Empty;

    /// <summary>
    /// Получает или задает идентификатор регистрационной карточки
    /// </summary>
    [JsonPropertyName("registrationCardId")]
    public int RegistrationCardId { get; set; }

    /// <summary>
    /// Получает или задает ключ шаблона титульного документа
    /// </summary>
    [JsonPropertyName("titleTemplateKey")]
    public Guid? TitleTemplateKey { get; set; }

    /// <summary>
    /// Получает или задает наименование шаблона титульного документа
    /// </summary>
    [JsonPropertyName("titleTemplateName")]
    public string TitleTemplateName { get; set; } = string.Empty;
}
