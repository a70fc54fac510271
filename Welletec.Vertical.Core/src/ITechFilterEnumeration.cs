using System.Collections.Generic;

namespace Welletec.Vertical.Core;

/// <summary>
/// Перечисление типов фильтров.
/// </summary>
public interface ITechFilterEnumeration : ITechEnumeration<ITechFilter>, IEnumerable<ITechFilter>
{
    /// <summary>
    /// Возвращает тип фильтра по идентификатору.
    /// </summary>
    /// <param name="id">Идентификатор типа фильтра.</param>
    /// <returns>Тип фильтра.</returns>
    ITechFilter GetById(int id);

    /// <summary>
    /// Возвращает тип фильтра по имени.
    /// </summary>
    /// <param name="name">Имя типа фильтра.</param>
    /// <returns>Тип фильтра.</returns>
    ITechFilter GetByName(string name);

    /// <summary>
    /// Определяет, содержит ли коллекция тип фильтра с указанным именем.
    /// </summary>
    /// <param name="name">Системное имя типа фильтра.</param>
    /// <returns>Возвращает <c>true</c>, если коллекция содержит тип фильтра с указанным именем.</returns>
    bool Contains(string name);
}
