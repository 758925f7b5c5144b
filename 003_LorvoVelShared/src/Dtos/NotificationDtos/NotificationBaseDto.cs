/*
 * Carries one notification sent to a receiver: send time, type and optional subtype, description,
 * read flag and department. It may also name an account, with its short name and number. The
 * create, out and update variants add nothing.
 */
using System;

namespace LorvoVel.Shared.Dtos.NotificationDtos;

public class NotificationBaseDto
{
    public int Id { get; set; }
    public int ReceiverId { get; set; }
    public int? AccountId { get; set; }
    public string ShortName { get; set; }
    public string AccountNumber { get; set; }
    public DateTime SentDate { get; set; }
    public int NotificationTypeId { get; set; }
    public int? NotificationSubTypeId { get; set; }
    public string Description { get; set; }
    public bool IsRead { get; set; }
    public int DepartmentId { get; set; }
}
