using System.Collections.Generic;

namespace Welletec.Vertical.Core;

/// <summary>
/// Перечисление нумераторов.
/// </summary>
public interface ITechNumeratorEnumeration : ITechEnumeration<ITechNumerator>, IEnumerable<ITechNumerator>
{
    /// <summary>
    /// Возвращает список всех нумераторов библиотеки.
    /// </summary>
    IReadOnlyList<ITechNumerator> GetAll();

    /// <summary>
    /// Возвращает тип нумератора по идентификатору.
    /// </summary>
    /// <param name="id">Идентификатор типа нумератора.</param>
    /// <returns>Тип нумератора.</returns>
    ITechNumerator GetById(int id);

    /// <summary>
    /// Возвращает тип нумератора по системному имени. Регистр не важен.
    /// </summary>
    /// <param name="name">Системное имя типа нумератора.</param>
    /// <returns>Тип нумератора.</returns>
    ITechNumerator GetByName(string name);

    /// <summary>
    /// Возвращает коллекцию доступных нумераторов для указанного объекта.
    /// </summary>
    /// <param name="parent">Объект, для которого необходимо перечислить нумераторы.</param>
    /// <returns>Коллекция нумераторов.</returns>
    IReadOnlyList<ITechNumerator> GetSuitableNumerators(ITechObjectType parent);

    /// <summary>
    /// Возвращает коллекцию доступных нумераторов для указанного объекта и вложений.
    /// </summary>
    /// <param name="parent">Родительский объект, для которого необходимо перечислить нумераторы.</param>
    /// <param name="child">Дочерний объект, для которого необходимо перечислить нумераторы.</param>
    /// <returns>Коллекция нумераторов.</returns>
    IReadOnlyList<ITechNumerator> GetSuitableNumerators(ITechObjectType parent, ITechObjectType child);

    /// <summary>
    /// Возвращает коллекцию доступных нумераторов для указанного объекта и вложения.
    /// </summary>
    /// <param name="parent">Родительский объект, для которого необходимо перечислить нумераторы.</param>
    /// <param name="child">Дочерний объект, для которого необходимо перечислить нумераторы.</param>
    /// <param name="linkType">Тип связи дочернего объекта с родительским.</param>
    /// <returns>Коллекция нумераторов.</returns>
    IReadOnlyList<ITechNumerator> GetSuitableNumerators(ITechObjectType parent, ITechObjectType child, ITechLinkType linkType);

    /// <summary>
    /// Определяет, содержит ли коллекция тип нумератора с указанным именем. Регистр не важен.
    /// </summary>
    /// <param name="name">Системное имя типа нумератора.</param>
    /// <returns>Возвращает <c>true</c>, если коллекция содержит тип нумератора с указанным именем.</returns>
    bool Contains(string name);
}
