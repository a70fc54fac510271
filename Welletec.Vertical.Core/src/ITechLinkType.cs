using Welletec.Vertical.Core.DataModels;

namespace Welletec.Vertical.Core;

/// <summary>
/// Интерфейс типа связи с объектами техпроцесса библиотеки.
/// </summary>
public interface ITechLinkType : ITechModelElement
{
    /// <summary>
    /// Внутренний идентификатор типа связи.
    /// </summary>
    int Id { get; }

    /// <summary>
    /// Внешний Id, который может меняться при изменении технологии.
    /// Используется в клиентском коде. Например, для описания форм в документации.
    /// </summary>
    int ExternalId { get; }

    /// <summary>
    /// Системное имя типа связи.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Обратное имя типа связи.
    /// </summary>
    string ReverseName { get; }

    /// <summary>
    /// Псевдоним типа связи.
    /// </summary>
    string Alias { get; }

    /// <summary>
    /// Ориентация связи при отображении.
    /// </summary>
    TechLinkOrientation Orientation { get; }

    /// <summary>
    /// Иконка типа связи.
    /// </summary>
    byte[] Icon { get; }

    /// <summary>
    /// Получить DTO типа связи.
    /// </summary>
    /// <returns>DTO типа связи.</returns>
    TechLinkTypeDto ToDto();
}
