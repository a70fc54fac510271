namespace Welletec.Reports;

using Resources = Welletec.Pilot.Core.Resources;

/// <summary>
/// Тип информации, которым может обладать атрибут.
/// </summary>
public enum TechReportBuilderAttributeValueType
{
    /// <summary>
    /// Отсутствующий тип.
    /// </summary>
    [Symbol('\uE2BA')]
    [DisplayName(typeof(Resources), nameof(Resources.ValueType_None))]
    None = 0,

    /// <summary>
    /// Логическое нет/да.
    /// </summary>
    [Symbol('\uEBAB')]
    [DisplayName(typeof(Resources), nameof(Resources.ValueType_Boolean))]
    Boolean = 1,

    /// <summary>
    /// Целое число.
    /// </summary>
    [Symbol('\uEBA6')]
    [DisplayName(typeof(Resources), nameof(Resources.ValueType_Integer))]
    Integer = 2,

    /// <summary>
    /// Действительное число.
    /// </summary>
    [Symbol('\uEBA7')]
    [DisplayName(typeof(Resources), nameof(Resources.ValueType_Double))]
    Double = 3,

    /// <summary>
    /// Текст.
    /// </summary>
    [Symbol('\uE320')]
    [DisplayName(typeof(Resources), nameof(Resources.ValueType_String))]
    String = 4,

    /// <summary>
    /// Двоичные данные.
    /// </summary>
    [Symbol('\uEBA8')]
    [DisplayName(typeof(Resources), nameof(Resources.ValueType_Binary))]
    Binary = 5,
}
