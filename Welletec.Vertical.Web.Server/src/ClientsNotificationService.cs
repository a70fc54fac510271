/*
 * Broadcasts a ServerMessageDto to all clients of NotificationHub through the hub context, so code
 * outside a hub, such as a hosted service, can send.
 */
using Welletec.Vertical.Core;
using Microsoft.AspNetCore.SignalR;

namespace Welletec.Vertical.Web.Server;

public class ClientsNotificationService 
{
    private readonly IHubContext<NotificationHub> _HubContext;

    public ClientsNotificationService(IHubContext<NotificationHub> hubContext)
    {
        _HubContext = hubContext;
    }

    public async Task SendMessage(ServerMessageDto message, CancellationToken cancellationToken)
    {
        // Clients must register a handler named "ReceiveMessage" taking two arguments: the sender
        // label first, then the message.
        await _HubContext.Clients.All.SendAsync("ReceiveMessage", "Vertical.Web.Server", message, cancellationToken);
    }
}
