namespace Welletec.Vertical.Core;

using Welletec.Vertical.Core.DataModels;

/// <summary>
/// Интерфейс отметки объекта библиотеки.
/// </summary>
public interface ITechMarker
{
    /// <summary>
    /// Владелец отметки.
    /// </summary>
    ITechMarkerOwner Owner { get; }

    /// <summary>
    /// Тип отметки.
    /// </summary>
    ITechMarkerType Type { get; }

    /// <summary>
    /// Значение отметки.
    /// </summary>
    object Value { get; }

    /// <summary>
    /// Получить DTO объекта отметки.
    /// </summary>
    /// <returns>DTO экземпляра.</returns>
    TechMarkerDto ToDto();
}
