/*
 * Relays ActionsManager data changes to every client connected to the notification hub. StartAsync
 * subscribes one stored handler to DataChanged, and that handler forwards each event's Data
 * through ClientsNotificationService. StopAsync removes the same handler.
 */
using Welletec.Vertical.Core;
using Welletec.Vertical.Web.Administration;
using Microsoft.Extensions.Hosting;

namespace Welletec.Vertical.Web.Server;

// сервис, нотифицирующий клиентов об изменениях в заданиях сервера для администриования через механизм вебсокетов
public class AdminActionNotificationService : IHostedService
{
    private readonly ActionsManager _ActionsManager;
    private readonly ClientsNotificationService _NotificationService;
    /// <summary>
    /// Kept in a field so StopAsync can remove the very delegate StartAsync added; a second lambda
    /// built there would not match, and the subscription would stay.
    /// </summary>
    private readonly EventHandler<TechDataChangedEventArgs> _AdminActionEventHandler;

    public AdminActionNotificationService(ActionsManager actionsManager, ClientsNotificationService notificationService)
    {
        _ActionsManager = actionsManager;
        _NotificationService = notificationService;

        // An async lambda on an event runs as async void, so whoever raises DataChanged does not
        // wait for the send. CancellationToken.None means a host stop does not cancel a send in
        // progress.
        _AdminActionEventHandler = async (_, args) =>
        {
            await _NotificationService.SendMessage(args.Data, CancellationToken.None);
        };
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        _ActionsManager.DataChanged += _AdminActionEventHandler;
        
        return Task.CompletedTask;
    }
    public Task StopAsync(CancellationToken cancellationToken)
    {
        _ActionsManager.DataChanged -= _AdminActionEventHandler;
        
        return Task.CompletedTask;
    }
}
