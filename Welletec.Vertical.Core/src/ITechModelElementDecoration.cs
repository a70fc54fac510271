namespace Welletec.Vertical.Core;

using Welletec.Vertical.Core.DataModels;

/// <summary>
/// Интерфейс оформления элемента модели.
/// </summary>
public interface ITechModelElementDecoration
{
    /// <summary>
    /// Владелец.
    /// </summary>
    ITechModelElement Owner { get; }

    /// <summary>
    /// Иконка.
    /// </summary>
    byte[] Icon { get; }

    /// <summary>
    /// Цвет шрифта
    /// </summary>
    string Foreground { get; }

    /// <summary>
    /// Стиль шрифта Bold
    /// </summary>
    bool IsBold { get; }

    /// <summary>
    /// Стиль шрифта Italic
    /// </summary>
    bool IsItalic { get; }

    /// <summary>
    /// Получить DTO оформления типа объекта.
    /// </summary>
    /// <returns>DTO оформления типа объекта.</returns>
    TechModelElementDecorationDto ToDto();
}
