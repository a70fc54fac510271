using System.Collections.Generic;

namespace Welletec.Vertical.Core;

/// <summary>
/// Перечисление типов связей.
/// </summary>
public interface ITechLinkTypeEnumeration : ITechEnumeration<ITechLinkType>, IEnumerable<ITechLinkType>
{
    /// <summary>
    /// Возвращает тип связи по внутреннему идентификатору.
    /// </summary>
    /// <param name="id">Внутренний идентификатор типа связи.</param>
    /// <returns>Тип связи.</returns>
    ITechLinkType GetById(int id);

    /// <summary>
    /// Возвращает тип связи по внешнему идентификатору.
    /// </summary>
    /// <param name="externalId">Внешний идентификатор типа связи.</param>
    /// <returns>Тип связи.</returns>
    ITechLinkType GetByExternalId(int externalId);

    /// <summary>
    /// Возвращает тип связи по имени.
    /// </summary>
    /// <param name="name">Имя типа связи.</param>
    /// <returns>Тип связи.</returns>
    ITechLinkType GetByName(string name);

    /// <summary>
    /// Определяет, содержит ли коллекция тип связи с указанным именем.
    /// </summary>
    /// <param name="name">Системное имя типа связи.</param>
    /// <returns>Возвращает <c>true</c>, если коллекция содержит тип связи с указанным именем.</returns>
    bool Contains(string name);
}
