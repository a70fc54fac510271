using System.Collections.Generic;

namespace Welletec.Vertical.Core;

/// <summary>
/// Перечисление типов констант.
/// </summary>
public interface ITechConstantEnumeration : ITechEnumeration<ITechConstant>, IEnumerable<ITechConstant>
{
    /// <summary>
    /// Возвращает тип константы по имени.
    /// </summary>
    /// <param name="name">Имя типа константы.</param>
    /// <returns>Тип константы.</returns>
    ITechConstant GetByName(string name);

    /// <summary>
    /// Возвращает тип константы для группы.
    /// </summary>
    /// <param name="groupName">Имя группы типа константы.</param>
    /// <returns>Тип константы.</returns>
    ITechConstantEnumeration GetByGroupName(string groupName);

    /// <summary>
    /// Определяет, содержит ли коллекция тип константы с указанным именем.
    /// </summary>
    /// <param name="name">Системное имя типа константы.</param>
    /// <returns>Возвращает <c>true</c>, если коллекция содержит тип константы с указанным именем.</returns>
    bool Contains(string name);
}
