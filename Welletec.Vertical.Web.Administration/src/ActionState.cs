namespace Welletec.Vertical.Web.Administration;

/// <summary>
/// Состояние действия на момент запроса.
/// </summary>
public class ActionState
{
    private readonly IAction _Action;

    public ActionState(IAction action)
    {
        _Action = action;
    }

    /// <summary>
    /// The steps are copied, so the DTO is not changed by the action that goes on running.
    /// </summary>
    public ActionStateDto ToDto() => new()
    {
        Id = _Action.Id,
        Name = _Action.Name,
        State = _Action.GetState(),
        Steps = _Action.Steps.ToList()
    };
}
