// Stand-in for the maker's outside library resources class Welletec.Pilot.Core.Resources.

namespace Welletec.Pilot.Core;

/// <summary>
/// Display texts of the shared enumerations.
/// </summary>
public static class Resources
{
    public static string Binding => "Привязка деталей";

    public static string Assembly => "Сборка";

    public static string Disassembly => "Разборка";

    public static string ValueType_None => "Нет типа";

    public static string ValueType_Boolean => "Логический";

    public static string ValueType_Integer => "Целое число";

    public static string ValueType_Double => "Действительное число";

    public static string ValueType_String => "Текст";

    public static string ValueType_Binary => "Двоичные данные";
}
