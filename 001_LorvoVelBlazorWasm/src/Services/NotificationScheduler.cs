/*
 * Polls the notification service on a timer and stores the unread count in the shared state
 * container for the UI to read. Run starts the timer and Dispose stops it. A failure during a poll
 * is shown through the error handler instead of escaping the timer callback.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Services.State;
using LorvoVel.BlazorWasm.Settings;
using LorvoVel.BlazorWasm.Shared;
using Microsoft.Extensions.Options;

namespace LorvoVel.BlazorWasm.Services;

public class NotificationScheduler
{
    private NotificationService _notificationService;
    private int _defaultInterval;
    private readonly ErrorHandler _errorHandler;
    private StateContainer _stateContainer;
    public Timer Timer { get; set; }

    public NotificationScheduler(NotificationService notificationService, IErrorHandlerAccessor errorHandlerAccessor,
        StateContainer stateContainer, IOptions<AppOptions> appOptions)
    {
        _notificationService = notificationService;
        _errorHandler = errorHandlerAccessor.ErrorHandler;
        _stateContainer = stateContainer;
        // The interval comes from the app options and is used as the timer period in milliseconds.
        _defaultInterval = appOptions.Value.UnreadNotificationsInterval;
    }

    public async Task Run()
    {
        // Due time 0 fires the first poll at once, then the poll repeats every _defaultInterval
        // milliseconds.
        Timer = new Timer(async e =>
        {
            try
            {
                _stateContainer.UnreadNotificationAmount = await _notificationService.GetUnreadAmount();
            }
            catch (Exception exception)
            {
                _errorHandler.ShowErrorMessage(exception.Message);
            }
        }, null, 0, _defaultInterval);
    }

    public void Dispose()
    {
        Timer.Dispose();
    }
}
