// Stand-in for the strings class Welletec.Resources of the maker's outside base library (namespace Welletec): the messages
// that the administration actions and the server show.

namespace Welletec;

/// <summary>
/// Messages of the base library.
/// </summary>
public static class Resources
{
    public static string LicenseFail => "Ошибка проверки лицензии.";

    public static string LicenseUnavailable => "Лицензия недоступна.";

    public static string LicenseExpired => "Срок действия лицензии истек.";

    public static string DataFormatNotSupported => "Формат данных не поддерживается.";

    public static string Object_AttributeNameEmpty => "Не задано имя атрибута.";

    /// <summary>
    /// Takes the file name as {0}.
    /// </summary>
    public static string File_NotFound => "Файл не найден: {0}.";

    public static string DocumentHasIncorrectFormat => "Документ имеет неверный формат.";
}
