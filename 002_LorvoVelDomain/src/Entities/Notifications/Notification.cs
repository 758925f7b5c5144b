/*
 * Represents a message sent to one user, optionally about an account and within a department, with
 * a type, an optional subtype, a description and a read flag. Navigation properties are excluded
 * from JSON, so serialized notifications carry only the related ids.
 */
using LorvoVel.Domain.Entities.Accounts;
using LorvoVel.Domain.Entities.Base;
using LorvoVel.Domain.Entities.Org;
using System.Text.Json.Serialization;
using LorvoVel.Domain.Entities.Users;

namespace LorvoVel.Domain.Entities.Notifications;

public class Notification : DepartmentEntityBase, IHasAccountEntity
{
  public Notification()
  {
  }

  /// <summary>
  /// Sets every field except IsRead, which therefore starts as false.
  /// </summary>
  public Notification(
    int? departmentId,
    int receiverId,
    int? accountId,
    DateTime sentDate,
    int notificationTypeId,
    int? notificationSubTypeId,
    string description)
  {
    this.DepartmentId = departmentId;
    this.ReceiverId = receiverId;
    this.AccountId = accountId;
    this.SentDate = sentDate;
    this.NotificationTypeId = notificationTypeId;
    this.NotificationSubTypeId = notificationSubTypeId;
    this.Description = description;
  }
  public int ReceiverId { get; set; }
  /// <summary>
  /// Even when Receiver is loaded, it is never written to JSON; only ReceiverId is.
  /// </summary>
  [JsonIgnore]
  public User Receiver { get; set; } 
  public int? AccountId { get; set; }
  [JsonIgnore]
  public Account Account { get; set; } 
  public DateTime SentDate { get; set; }
  public int NotificationTypeId { get; set; } 
  [JsonIgnore]
  public NotificationType NotificationType { get; set; } 
  public int? NotificationSubTypeId { get; set; } 
  [JsonIgnore]
  public NotificationSubType NotificationSubType { get; set; } 
  public string Description { get; set; }
  public bool IsRead { get; set; }
}
