/*
 * Outbound notification with exactly the base members.
 */
namespace LorvoVel.Shared.Dtos.NotificationDtos;

public class NotificationOutDto : NotificationBaseDto
{
}
