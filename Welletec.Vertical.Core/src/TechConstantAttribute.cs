namespace Welletec.Vertical.Core;

/// <summary>
/// Marks a string field that FillConstantFieldsValues fills from the model constant of the same name
/// (leading underscores dropped).
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public sealed class TechConstantAttribute : Attribute
{
}
