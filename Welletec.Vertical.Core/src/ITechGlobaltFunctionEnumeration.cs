namespace Welletec.Vertical.Core;

using System.Collections.Generic;

/// <summary>
/// Перечисление глобальных функций библиотеки.
/// </summary>
public interface ITechGlobaltFunctionEnumeration : ITechEnumeration<ITechGlobalFunction>, IEnumerable<ITechGlobalFunction>
{
    /// <summary>
    /// Возвращает функцию по идентификатору.
    /// </summary>
    /// <param name="id">Идентификатор функции.</param>
    /// <returns>Функция.</returns>
    ITechGlobalFunction GetById(int id);

    /// <summary>
    /// Возвращает функцию по имени.
    /// </summary>
    /// <param name="name">Имя функции.</param>
    /// <returns>Функция.</returns>
    ITechGlobalFunction GetByName(string name);

    /// <summary>
    /// Определяет, содержит ли коллекция функцию с указанным именем.
    /// </summary>
    /// <param name="name">Имя функции.</param>
    /// <returns>Возвращает <c>true</c>, если коллекция содержит функцию с указанным именем.</returns>
    bool Contains(string name);
}
