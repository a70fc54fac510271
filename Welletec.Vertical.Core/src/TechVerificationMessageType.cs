using Welletec.Common;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Тип сообщения верификации
    /// </summary>
    public enum TechVerificationMessageType
    {
        /// <summary>
        /// Информация
        /// </summary>
        Information = 0,
        /// <summary>
        /// Предупреждение
        /// </summary>
        Warning = 1,
        /// <summary>
        /// Ошибка
        /// </summary>
        Error = 2,
        /// <summary>
        /// Пояснение
        /// </summary>
        Recomendation = 3,
    }

}
