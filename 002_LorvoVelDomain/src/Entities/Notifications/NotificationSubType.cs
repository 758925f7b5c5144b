/*
 * Lists the notification subtypes as shared static lookup instances numbered 1 to 8. Unlike the
 * lot kinds, they take no code of their own, so every subtype carries the base default code and is
 * told apart only by Id and Name.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.Notifications
{
    public record NotificationSubType : LookupEntityBase
    {
        public static readonly NotificationSubType AccountReview = new(1, "AccountReview");
        public static readonly NotificationSubType DepartmentReopened = new(2, "DepartmentReopened");
        public static readonly NotificationSubType SystemDateChanged = new(3, "SystemDateChanged");
        public static readonly NotificationSubType FarmAdded = new(4, "FarmAdded");
        public static readonly NotificationSubType TransactionReversed = new(5, "TransactionReversed");
        public static readonly NotificationSubType TransactionReversedFailed = new(6, "TransactionReversedFailed");
        public static readonly NotificationSubType TransactionSuppressedUnsuppressed = new(7, "TransactionSuppressedUnsuppressed");
        public static readonly NotificationSubType TransactionSuppressedUnsuppressedFailed = new(8, "TransactionSuppressedUnsuppressedFailed");

        public NotificationSubType(int Id, string Name) : base(Id, Name, LookupEntityBase.DefaultCode, "SYS")
        {
        }

        /// <summary>
        /// Returns two values rather than three, because Code is the same for every subtype;
        /// unpacking a subtype into three variables will not compile.
        /// </summary>
        public void Deconstruct(out int Id, out string Name)
        {
            Id = this.Id;
            Name = this.Name;
        }
    }
}
