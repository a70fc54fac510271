namespace Welletec.Vertical.Core;

using Welletec.Vertical.Core.DataModels;

/// <summary>
/// Интерфейс типа отметки объекта библиотеки.
/// </summary>
public interface ITechMarkerType : ITechModelElement
{
    /// <summary>
    /// Внутренний Id.
    /// </summary>
    int Id { get; }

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
    /// Признак, указывающий, что отметка является системной.
    /// </summary>
    bool IsSystem { get; }

    /// <summary>
    /// Тип значения отметки.
    /// </summary>
    TechMarkerValueType ValueType { get; }

    /// <summary>
    /// Получить DTO типа отметки.
    /// </summary>
    /// <returns>DTO типа отметки.</returns>
    TechMarkerTypeDto ToDto();
}
