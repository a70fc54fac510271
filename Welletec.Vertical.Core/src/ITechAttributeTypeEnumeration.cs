namespace Welletec.Vertical.Core;

using System.Collections.Generic;

/// <summary>
/// Перечисление типов атрибутов.
/// </summary>
public interface ITechAttributeTypeEnumeration : ITechEnumeration<ITechAttributeType>, IEnumerable<ITechAttributeType>
{
    /// <summary>
    /// Возвращает тип атрибута по идентификатору.
    /// </summary>
    /// <param name="id">Идентификатор типа атрибута.</param>
    /// <returns>Тип атрибута.</returns>
    ITechAttributeType GetById(int id);

    /// <summary>
    /// Возвращает тип атрибута по внешнему идентификатору.
    /// </summary>
    /// <param name="id">Внешний идентификатор типа атрибута.</param>
    /// <returns>Тип атрибута.</returns>
    ITechAttributeType GetByExternalId(int id);

    /// <summary>
    /// Возвращает тип атрибута по имени.
    /// </summary>
    /// <param name="name">Имя типа атрибута.</param>
    /// <returns>Тип атрибута.</returns>
    ITechAttributeType GetByName(string name);

    /// <summary>
    /// Определяет, содержит ли коллекция тип атрибута с указанным именем.
    /// </summary>
    /// <param name="name">Системное имя типа атрибута.</param>
    /// <returns>Возвращает <c>true</c>, если коллекция содержит тип атрибута с указанным именем.</returns>
    bool Contains(string name);
}
