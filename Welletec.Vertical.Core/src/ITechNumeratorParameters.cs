namespace Welletec.Vertical.Core;

using Welletec.Vertical.Core.DataModels;

/// <summary>
/// Набор параметров для нумератора.
/// </summary>
public interface ITechNumeratorParameters
{
    /// <summary>
    /// Типы связей.
    /// </summary>
    ITechLinkTypeEnumeration LinkTypes { get; }

    /// <summary>
    /// Дочерние объекты.
    /// </summary>
    ITechObjectTypeEnumeration Children { get; }

    /// <summary>
    /// Атрибут для поиска значений.
    /// </summary>
    ITechAttributeType Attribute { get; }

    /// <summary>
    /// Получить DTO параметров нумератора.
    /// </summary>
    /// <returns>DTO параметров нумератора.</returns>
    TechNumeratorParametersDto ToDto();
}
