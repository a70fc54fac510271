namespace Welletec.Vertical.Core.Loodsman
{
    /// <summary>
    /// Действие над объектом вариативной вариации технологии.
    /// </summary>
    internal enum VariativeTechnologyActionType
    {
        /// <summary>
        /// Изменение объекта.
        /// </summary>
        ChangeObject,

        /// <summary>
        /// Исключение объекта.
        /// </summary>
        ExcludeObject,

        /// <summary>
        /// Восстановление объекта.
        /// </summary>
        RestoreObject,
    }
}
