namespace Welletec.Vertical.Web.Server;

/// <summary>
/// Исключение: запрос понятен, но операцию над объектом выполнить нельзя.
/// </summary>
internal class UnprocessableEntityException : Exception
{
    /// <summary>
    /// <see cref="UnprocessableEntityException"/>
    /// </summary>
    /// <param name="message">Сообщение об исключении.</param>
    public UnprocessableEntityException(string message)
        : base(message)
    {
    }
}
