/*
 * Defines memo, system and report as shared static notification types. Like the subtypes, they all
 * share the base default code, so Id and Name alone identify each one and Deconstruct returns only
 * those two.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.Notifications
{
    public record NotificationType : LookupEntityBase
    {
        public static readonly NotificationType Memo = new(1, "Memo");
        public static readonly NotificationType System = new(2, "System");
        public static readonly NotificationType Report = new(3, "Report");

        public NotificationType(int Id, string Name) : base(Id, Name, LookupEntityBase.DefaultCode, "SYS")
        {
        }

        public void Deconstruct(out int Id, out string Name)
        {
            Id = this.Id;
            Name = this.Name;
        }
    }
}
