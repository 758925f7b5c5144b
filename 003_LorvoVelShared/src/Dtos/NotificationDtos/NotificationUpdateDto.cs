/*
 * Update payload for a notification with exactly the base members.
 */
namespace LorvoVel.Shared.Dtos.NotificationDtos;

public class NotificationUpdateDto : NotificationBaseDto
{
}
