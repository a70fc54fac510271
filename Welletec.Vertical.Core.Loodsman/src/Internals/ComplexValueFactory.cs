using System.Globalization;
using Welletec.ComplexValues;

namespace Welletec.Vertical.Core.Loodsman.Internals;

/// <summary>
/// Создание значений атрибутов по типу значения и тексту, как их отдаёт PLM.
/// </summary>
internal static class ComplexValueFactory
{
    /// <summary>
    /// Значение по умолчанию для типа атрибута (из его ограничений; без него — пустое значение).
    /// </summary>
    public static ComplexValue Create(ITechAttributeType attributeType)
    {
        return Create(attributeType.ValueType, attributeType.Restrictions?.DefaultValue);
    }

    /// <summary>
    /// Значение типа <paramref name="type"/> из текста; пустой текст даёт пустое значение.
    /// </summary>
    public static ComplexValue Create(ComplexValueType type, string? displayValue)
    {
        var value = Welletec.ComplexValues.ComplexValueFactory.CreateByType(type);
        if (string.IsNullOrEmpty(displayValue))
        {
            return value;
        }

        switch (value)
        {
            case StringValue stringValue:
                stringValue.Value = displayValue;
                break;
            case TextValue textValue:
                textValue.Value = displayValue;
                break;
            case IntegerValue integerValue:
                integerValue.Value = int.Parse(displayValue, CultureInfo.InvariantCulture);
                break;
            case DoubleValue doubleValue:
                doubleValue.Value = double.Parse(displayValue, NumberStyles.Any, CultureInfo.InvariantCulture);
                break;
            case BooleanValue booleanValue:
                booleanValue.Value = displayValue == "1" || bool.Parse(displayValue);
                break;
        }

        return value;
    }
}
