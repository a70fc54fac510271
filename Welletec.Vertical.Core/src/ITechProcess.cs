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
        /// <summary>
        /// Не выполнялся (то же, что <see cref="None"/>).
        /// </summary>
        [DisplayName(typeof(Resources), "NotStarted")]
        NotStarted = None,
        /// <summary>
        /// Выполняется (то же, что <see cref="InProgress"/>).
        /// </summary>
        [DisplayName(typeof(Resources), "InProgress")]
        Executing = InProgress,
        /// <summary>
        /// Выполняется (то же, что <see cref="InProgress"/>).
        /// </summary>
        [DisplayName(typeof(Resources), "InProgress")]
        Running = InProgress,
        /// <summary>
        /// Завершён без ошибок (то же, что <see cref="Succeed"/>).
        /// </summary>
        [DisplayName(typeof(Resources), "Succeed")]
        Completed = Succeed,
        /// <summary>
        /// Завершён без ошибок (то же, что <see cref="Succeed"/>).
        /// </summary>
        [DisplayName(typeof(Resources), "Succeed")]
        Complete = Succeed,
        /// <summary>
        /// Завершён без ошибок (то же, что <see cref="Succeed"/>).
        /// </summary>
        [DisplayName(typeof(Resources), "Succeed")]
        Success = Succeed,
        /// <summary>
        /// Завершён без ошибок (то же, что <see cref="Succeed"/>).
        /// </summary>
        [DisplayName(typeof(Resources), "Succeed")]
        Successfull = Succeed,
        /// <summary>
        /// Завершён без ошибок (то же, что <see cref="Succeed"/>).
        /// </summary>
        [DisplayName(typeof(Resources), "Succeed")]
        SuccessfullyCompleted = Succeed,
        /// <summary>
        /// Готово (то же, что <see cref="Succeed"/>).
        /// </summary>
        [DisplayName(typeof(Resources), "Succeed")]
        Ready = Succeed,
        /// <summary>
        /// Отменён (то же, что <see cref="Canceled"/>).
        /// </summary>
        [DisplayName(typeof(Resources), "Canceled")]
        Cancelled = Canceled,
        /// <summary>
        /// Остановлен (то же, что <see cref="Canceled"/>).
        /// </summary>
        [DisplayName(typeof(Resources), "Canceled")]
        Stopped = Canceled,
        /// <summary>
        /// Завершился с ошибкой (то же, что <see cref="Faulted"/>).
        /// </summary>
        [DisplayName(typeof(Resources), "Faulted")]
        Failed = Faulted,
        /// <summary>
        /// Завершился с ошибкой (то же, что <see cref="Faulted"/>).
        /// </summary>
        [DisplayName(typeof(Resources), "Faulted")]
        Error = Faulted,
        /// <summary>
        /// Завершился с ошибкой (то же, что <see cref="Faulted"/>).
        /// </summary>
        [DisplayName(typeof(Resources), "Faulted")]
        CompletedWithError = Faulted,
        /// <summary>
        /// Завершился с ошибкой (то же, что <see cref="Faulted"/>).
        /// </summary>
        [DisplayName(typeof(Resources), "Faulted")]
        CompleteWithErrors = Faulted,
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
