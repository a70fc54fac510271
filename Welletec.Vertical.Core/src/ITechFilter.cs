using Welletec.ComplexValues;
using Welletec.Vertical.Core.DataModels;

namespace Welletec.Vertical.Core;

/// <summary>
/// Фильтры объектов, их связей, отображения связей и параметров с учётом исполнения.
/// </summary>
public interface ITechFilter : ITechModelElement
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
    /// Признак, указывающий, что фильтр является системным.
    /// </summary>
    bool IsSystem { get; }

    /// <summary>
    /// Типы объектов для фильтра.
    /// </summary>
    ITechObjectTypeEnumeration ObjectsTypes { get; }

    /// <summary>
    /// Получить DTO фильтра.
    /// </summary>
    /// <returns>DTO фильтра.</returns>
    TechFilterDto ToDto();
}
