/*
 * Empty SignalR hub that clients connect to for server broadcasts.
 */
using Microsoft.AspNetCore.SignalR;

namespace Welletec.Vertical.Web.Server;

public class NotificationHub : Hub
{
}
