/*
 * Event arguments that carry one server message in a readonly field.
 */
namespace Welletec.Vertical.Core;

public class TechDataChangedEventArgs(ServerMessageDto data) : EventArgs
{
    public readonly ServerMessageDto Data = data;
}
