namespace Welletec.Vertical.Core;

using System.Collections.Generic;

/// <summary>
/// Перечисление типов отметок объекта.
/// </summary>
public interface ITechMarkerTypeEnumeration : ITechEnumeration<ITechMarkerType>, IEnumerable<ITechMarkerType>
{
    /// <summary>
    /// Возвращает тип отметки объекта по идентификатору.
    /// </summary>
    /// <param name="id">Идентификатор типа отметки.</param>
    /// <returns>Тип отметки объекта.</returns>
    ITechMarkerType GetById(int id);

    /// <summary>
    /// Возвращает тип отметки объекта по имени.
    /// </summary>
    /// <param name="name">Имя типа отметки.</param>
    /// <returns>Тип отметки объекта.</returns>
    ITechMarkerType GetByName(string name);

    /// <summary>
    /// Определяет, содержит ли коллекция тип отметки объекта с указанным именем.
    /// </summary>
    /// <param name="name">Системное имя типа отметки.</param>
    /// <returns>Возвращает <c>true</c>, если коллекция содержит тип отметки объекта с указанным именем.</returns>
    bool Contains(string name);
}
