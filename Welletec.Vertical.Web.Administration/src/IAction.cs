using Welletec.Vertical.Core;

namespace Welletec.Vertical.Web.Administration;

/// <summary>
/// Действие администрирования: запускается в фоне, его ход виден по шагам и состоянию.
/// </summary>
public interface IAction
{
    /// <summary>
    /// Идентификатор действия.
    /// </summary>
    Guid Id { get; }

    /// <summary>
    /// Имя действия.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Шаги выполнения, в порядке выполнения.
    /// </summary>
    List<ActionStep> Steps { get; }

    /// <summary>
    /// Предварительная проверка перед запуском; возвращает предупреждения. Действие без проверки
    /// возвращает пустой список.
    /// </summary>
    Task<List<string>> PreCheck(ActionExecutionContext context, CancellationToken cancellationToken) => Task.FromResult(new List<string>());

    /// <summary>
    /// Запускает действие; возвращаемая задача завершается вместе с ним.
    /// </summary>
    Task Start(ActionExecutionContext context);

    /// <summary>
    /// Останавливает запущенное действие.
    /// </summary>
    void Stop();

    /// <summary>
    /// Состояние выполнения действия.
    /// </summary>
    TechProcessState GetState();

    /// <summary>
    /// Описание действия для клиента.
    /// </summary>
    ActionDto ToDto();
}
