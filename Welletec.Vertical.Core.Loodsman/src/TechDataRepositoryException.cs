/*
 * Exception for data manager failures, with a message and, through the second constructor, the
 * error that caused it.
 */
namespace Welletec.Vertical.Core;

/// <summary>
/// Ошибка менеджера данных.
/// </summary>
public class TechDataRepositoryException : Exception
{
    public TechDataRepositoryException(string message)
        : base(message)
    {
    }

    public TechDataRepositoryException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
