using System.Collections.Generic;

namespace Welletec.Vertical.Core;

/// <summary>
/// Перечисление типов отметок.
/// </summary>
public interface ITechMarkerEnumeration : ITechEnumeration<ITechMarker>, IEnumerable<ITechMarker>
{
    /// <summary>
    /// Возвращает тип отметки по имени.
    /// </summary>
    /// <param name="name">Имя типа отметки.</param>
    /// <returns>Тип отметки.</returns>
    ITechMarker GetByName(string name);

    /// <summary>
    /// Определяет, содержит ли коллекция тип отметки с указанным именем.
    /// </summary>
    /// <param name="name">Системное имя типа отметки.</param>
    /// <returns>Возвращает <c>true</c>, если коллекция содержит тип отметки с указанным именем.</returns>
    bool Contains(string name);
}
