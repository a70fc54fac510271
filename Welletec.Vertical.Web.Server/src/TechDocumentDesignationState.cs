namespace Welletec.Vertical.Web.Server;

/// <summary>
/// Состояние обозначения документа относительно его регистрационной карточки.
/// </summary>
public enum TechDocumentDesignationState
{
    /// <summary>
    /// Обозначение совпадает с именем регистрационной карточки.
    /// </summary>
    OK,

    /// <summary>
    /// Обозначение отличается от имени регистрационной карточки.
    /// </summary>
    Different,

    /// <summary>
    /// Обозначение не присвоено, регистрационной карточки нет.
    /// </summary>
    MissingRegistrationCard,

    /// <summary>
    /// Обозначение присвоено, но регистрационная карточка не найдена.
    /// </summary>
    NoRegistrationCard,
}
