namespace Welletec.Vertical.Core.Enums
{
    /// <summary>
    /// Результат получения режима объекта.
    /// </summary>
    public enum GroupChangeType
    {
        /// <summary>
        /// Режим потребителя.
        /// </summary>
        Consumer,
        /// <summary>
        /// Режим производства
        /// </summary>
        Production,
        /// <summary>
        /// Нельзя изменить
        /// </summary>
        Allowed
    }
}
