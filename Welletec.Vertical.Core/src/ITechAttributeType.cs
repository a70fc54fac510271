namespace Welletec.Vertical.Core;

using Welletec.ComplexValues;
using Welletec.Vertical.Core.DataModels;

/// <summary>
/// Интерфейс типа атрибута.
/// </summary>
public interface ITechAttributeType : ITechModelElement
{
    /// <summary>
    /// Внутренний Id.
    /// </summary>
    int Id { get; }

    /// <summary>
    /// Внешний Id, который может меняться при изменении технологии.
    /// Используется в клиентском коде. Например, для описания форм в документации.
    /// </summary>
    int ExternalId { get; }

    /// <summary>
    /// Системное имя.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Отображаемое имя.
    /// </summary>
    string DisplayName { get; }

    /// <summary>
    /// Описание.
    /// </summary>
    string Description { get; }

    /// <summary>
    /// Псевдоним атрибута.
    /// </summary>
    string Alias { get; }

    /// <summary>
    /// Тип значения атрибута.
    /// </summary>
    ComplexValueType ValueType { get; }

    /// <summary>
    /// Признак, указывающий, что атрибут является системным.
    /// </summary>
    bool IsSystem { get; }

    /// <summary>
    /// Параметры ограничений атрибута.
    /// </summary>
    ITechAttributeRestrictions Restrictions { get; }

    /// <summary>
    /// Получить DTO типа атрибута.
    /// </summary>
    /// <returns>DTO типа атрибута.</returns>
    TechAttributeTypeDto ToDto();
}
