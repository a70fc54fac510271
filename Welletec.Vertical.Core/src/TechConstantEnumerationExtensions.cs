/*
 * Fills each instance field of the target that is marked with TechConstantAttribute from the
 * constant of the same name. Throws TechConstantException when that constant is absent or its
 * value is empty.
 */
using System.Reflection;

namespace Welletec.Vertical.Core;

public static class TechConstantEnumerationExtensions
{
    public static void FillConstantFieldsValues(this ITechConstantEnumeration source, object target)
    {
        foreach (var field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            if (field.GetCustomAttributes(typeof(TechConstantAttribute), true).Length > 0)
            {
                // Leading underscores are dropped, so a field named _MaxDepth is looked up as
                // MaxDepth.
                var name = field.Name.TrimStart('_');
                var value = source.GetByName(name)?.Value;
                if (string.IsNullOrEmpty(value))
                    throw new TechConstantException(string.Format(Resources.NotFoundGlobalConstant, name));
                field.SetValue(target, value);
            }
        }
    }
}
