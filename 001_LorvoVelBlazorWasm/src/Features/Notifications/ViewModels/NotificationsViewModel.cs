/*
 * Declares an empty view-model class for notifications, with no members.
 */
using LorvoVel.Shared.Dtos.NotificationDtos;

namespace LorvoVel.BlazorWasm.Features.Notifications.ViewModels
{
    public class NotificationsViewModel
    {
        
    }
}
