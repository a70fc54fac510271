namespace Welletec.Vertical.Web.Server;

/// <summary>
/// Min, max and default values travel as strings whatever ValueType says, so the consumer must
/// parse them. An unset value is an empty string, not null.
/// </summary>
public class TechReportTemplateAttributeDto
{
    /// <summary>
    ///     Внутреннее имя атрибута
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    ///     Отображаемое имя атрибута
    /// </summary>
    [JsonPropertyName("displayName")]
    public string DisplayName { get; set; } = string.Empty;

    /// <summary>
    ///     Тип значения атрибута
    /// </summary>
    [JsonPropertyName("valueType")]
    public Welletec.Reports.TechReportBuilderAttributeValueType ValueType { get; set; }

    /// <summary>
    ///     Значение по умолчанию
    /// </summary>
    [JsonPropertyName("defaultValue")]
    public string DefaultValue { get; set; } = string.Empty;

    /// <summary>
    ///     Минимальное значение (для числовых типов)
    /// </summary>
    [JsonPropertyName("minValue")]
    public string MinValue { get; set; } = string.Empty;

    /// <summary>
    ///     Максимальное значение (для числовых типов)
    /// </summary>
    [JsonPropertyName("maxValue")]
    public string MaxValue { get; set; } = string.Empty;

    /// <summary>
    ///     Список допустимых значений (для текстовых типов)
    /// </summary>
    [JsonPropertyName("valueList")]
    public List<string> AllowableValues { get; set; } = new();

    /// <summary>
    ///     Описание атрибута шаблона отчета; значение по умолчанию — текущее значение атрибута в
    ///     инвариантной записи
    /// </summary>
    public static TechReportTemplateAttributeDto Create(Welletec.Reports.Attribute attribute) => new()
    {
        Name = attribute.Name,
        DisplayName = attribute.DisplayName,
        // The engine's value types carry the same numbers as TechReportBuilderAttributeValueType.
        ValueType = (Welletec.Reports.TechReportBuilderAttributeValueType)attribute.ValueType,
        DefaultValue = System.Convert.ToString(attribute.Value, System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty,
        MinValue = attribute.MinValue,
        MaxValue = attribute.MaxValue,
        AllowableValues = attribute.AllowableValues.ToList()
    };
}
