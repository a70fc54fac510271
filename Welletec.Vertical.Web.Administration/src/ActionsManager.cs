using Welletec.Vertical.Core;
using Welletec.Vertical.Web.Administration.Actions;
using Welletec.Vertical.Web.Administration.Helpers;

namespace Welletec.Vertical.Web.Administration;

/// <summary>
/// Holds one instance of each administration action and runs at most one of them at a time. The
/// actions report progress through their steps (polled with GetState); saved models and settings
/// are announced through DataChanged.
/// </summary>
public class ActionsManager
{
    private readonly List<IAction> _Actions;
    private readonly object _Sync = new();
    private IAction? _LastAction;

    public ActionsManager()
    {
        _Actions =
        [
            new ImportModelAction(),
            new RestoreModelAction(),
            new RestoreGlobalSettingsAction(),
            new RestorePresentationModelsAction(),
            new RestoreTreeConfigurationsAction(),
            new RestoreSettingsAction(),
            new RestoreReportBuilderSettingsAction(),
            new RestoreReportBuilderConfigurationAction()
        ];
        foreach (var action in _Actions)
        {
            if (action is ITechModelSavedNotifier modelNotifier)
                modelNotifier.TechModelSaved += args => OnDataChanged(ServerMessageType.ModelSaved, args.DatabaseName);
            if (action is ISettingsSavedNotifier settingsNotifier)
                settingsNotifier.SettingsSaved += args => OnDataChanged(ServerMessageType.GlobalSettingsSaved, args.DatabaseName);
        }
    }

    /// <summary>
    /// Raised when an action has saved the model or the settings of a database; the message data is
    /// the database name.
    /// </summary>
    public event EventHandler<TechDataChangedEventArgs>? DataChanged;

    /// <summary>
    /// Все действия администрирования.
    /// </summary>
    public IReadOnlyList<IAction> GetActions() => _Actions;

    /// <summary>
    /// Предварительная проверка действия; возвращает предупреждения.
    /// </summary>
    public Task<List<string>> PreCheck(ActionExecutionContext context, Guid actionId, CancellationToken cancellationToken) =>
        GetAction(actionId).PreCheck(context, cancellationToken);

    /// <summary>
    /// Starts the action in the background and returns at once. Refused while another action is
    /// still running.
    /// </summary>
    public void Start(ActionExecutionContext context, Guid actionId)
    {
        var action = GetAction(actionId);
        lock (_Sync)
        {
            if (_LastAction?.GetState() == TechProcessState.Executing)
                throw new InvalidOperationException(Resources.ActionAlreadyStarted);
            _LastAction = action;
            _ = action.Start(context);
        }
    }

    /// <summary>
    /// Останавливает действие.
    /// </summary>
    public void Stop(Guid actionId) => GetAction(actionId).Stop();

    /// <summary>
    /// The state of the given action; without an id, of the last started one (null if none was
    /// started).
    /// </summary>
    public ActionState? GetState(Guid? actionId)
    {
        var action = actionId == null ? _LastAction : GetAction(actionId.Value);
        return action == null ? null : new ActionState(action);
    }

    private IAction GetAction(Guid actionId) =>
        _Actions.FirstOrDefault(item => item.Id == actionId) ?? throw new KeyNotFoundException(Resources.UnknownAdministrationActionType);

    private void OnDataChanged(ServerMessageType type, string databaseName) =>
        DataChanged?.Invoke(this, new TechDataChangedEventArgs(new ServerMessageDto(null, type, databaseName)));
}
