using System;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Ход безостановочного процесса - выполнения обработчика
    /// </summary>
    public enum TechProcessState
    {
        /// <summary>
        /// Не выполнялся
        /// </summary>
        [DisplayName(typeof(Resources), "NotStarted")]
        None,
        /// <summary>
        /// Выполняется
        /// </summary>
        [DisplayName(typeof(Resources), "InProgress")]
        InProgress,
        /// <summary>
        /// Завершён без ошибок
        /// </summary>
        [DisplayName(typeof(Resources), "Succeed")]
        Succeed,
        /// <summary>
        /// Отменён
        /// </summary>
        [DisplayName(typeof(Resources), "Canceled")]
        Canceled,
        /// <summary>
        /// Завершился с ошибкой
        /// </summary>
        [DisplayName(typeof(Resources), "Faulted")]
        Faulted,
        /// <summary>
        /// Завершился с предупреждениями
        /// </summary>
        [DisplayName(typeof(Resources), "Warning")]
        Warning,
    }

    /// <summary>
    /// Процесс исполнения какого-либо обработчика (алгоритма) - безостановочного процесса
    /// </summary>
    public interface ITechProcess
    {
        /// <summary>
        /// Ид процесса - процесса прогона
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// Дата и время начала исполнения обработчика
        /// </summary>
        DateTime DateStart { get; }

        /// <summary>
        /// Запускает обработчик - алгоритм
        /// </summary>
        void Start();

        /// <summary>
        /// Останавливает алгоритм - обработчик
        /// </summary>
        void Stop();

        /// <summary>
        /// Возвращает состояние процесса - стадию исполнения (не начат, в процессе, завершен без ошибок, отменен, завершен с ошибкой)
        /// </summary>
        /// <returns></returns>
        TechProcessDto GetState();
    }

}
