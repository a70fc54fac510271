namespace Welletec.Vertical.Core;

/// <summary>
/// Конфигурация документа.
/// </summary>
public interface ITechDocumentDesignation
{
    /// <summary>
    /// Идентификатор семейства типов основного объекта.
    /// </summary>
    int MainObjectFamilyId { get; }

    /// <summary>
    /// Имя основного объекта.
    /// </summary>
    string MainObjectName { get; }

    /// <summary>
    /// Идентификатор технологии типа основного объекта.
    /// </summary>
    int MainObjectTechnologyId { get; }

    /// <summary>
    /// Имя основного изделия.
    /// </summary>
    string MainObjectTechnologyDisplayName { get; }

    /// <summary>
    /// Ключ шаблона документа.
    /// </summary>
    Guid TemplateKey { get; }

    /// <summary>
    /// Имя шаблона документа.
    /// </summary>
    string TemplateName { get; }

    /// <summary>
    /// Децимальная запись документа.
    /// </summary>
    string DocumentDesignation { get; }

    /// <summary>
    /// Идентификатор карты регистрации.
    /// </summary>
    int RegistrationCardId { get; }

    /// <summary>
    /// Ключ шаблона титула.
    /// </summary>
    Guid? TitleTemplateKey { get; }

    /// <summary>
    /// Имя шаблона титула.
    /// </summary>
    string TitleTemplateName { get; }

    /// <summary>
    /// Получить DTO конфигурации документа.
    /// </summary>
    /// <returns>DTO конфигурации документа.</returns>
    TechDocumentDesignationDto ToDto();
}
