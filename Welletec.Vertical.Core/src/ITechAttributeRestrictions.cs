namespace Welletec.Vertical.Core;

using Welletec.Vertical.Core.DataModels;

/// <summary>
/// Ограничения атрибута.
/// </summary>
public interface ITechAttributeRestrictions
{
    /// <summary>
    /// Значение по умолчанию.
    /// </summary>
    string DefaultValue { get; }

    /// <summary>
    /// Разрешённые значения.
    /// </summary>
    string AllowableValues { get; }

    /// <summary>
    /// Признак жёстко заданного количества значений.
    /// </summary>
    bool IsStrong { get; }

    /// <summary>
    /// Доступные единицы измерения.
    /// </summary>
    List<string> MeasurementUnits { get; }

    /// <summary>
    /// Получить DTO ограничений атрибута.
    /// </summary>
    /// <returns>DTO ограничений атрибута.</returns>
    TechAttributeRestrictionsDto ToDto();
}
