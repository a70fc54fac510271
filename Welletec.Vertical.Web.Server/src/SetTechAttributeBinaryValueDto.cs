namespace Welletec.Vertical.Web.Server;

/// <summary>
///     Форма записи двоичного значения атрибута
/// </summary>
public class SetTechAttributeBinaryValueDto
{
    /// <summary>
    ///     Имя атрибута
    /// </summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>
    ///     Файл со значением (нет - очистить значение)
    /// </summary>
    public IFormFile? Data { get; set; }
}
