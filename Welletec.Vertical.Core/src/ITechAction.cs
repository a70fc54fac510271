namespace Welletec.Vertical.Core;

/// <summary>
/// Действие над объектом.
/// </summary>
public interface ITechAction
{
    /// <summary>
    /// Дата действия.
    /// </summary>
    DateTime? Date { get; }

    /// <summary>
    /// Имя автора действия.
    /// </summary>
    string AuthorName { get; }

    /// <summary>
    /// Полное имя автора действия.
    /// </summary>
    string AuthorFullName { get; }

    /// <summary>
    /// Получить DTO объекта инфо о действии над объектом.
    /// </summary>
    /// <returns>DTO экземпляра.</returns>
    TechActionDto ToDto();
}
