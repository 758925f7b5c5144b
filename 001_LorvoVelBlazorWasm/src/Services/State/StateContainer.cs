/*
 * App-wide state shared between components: the unread notification count. Setting it raises
 * OnChange so subscribers such as NotificationBadge re-render.
 */
namespace LorvoVel.BlazorWasm.Services.State;

public class StateContainer
{
    private int _unreadNotificationAmount;

    public event Action OnChange;

    public int UnreadNotificationAmount
    {
        get => _unreadNotificationAmount;
        set
        {
            _unreadNotificationAmount = value;
            OnChange?.Invoke();
        }
    }
}
