/*
 * Nested enums for entity status and non-farm level type; explicit values start at 1, leaving 0
 * unnamed.
 */
namespace LorvoVel.Shared
{
    public class Enums
    {
        public enum EntityStatus
        {
            Open = 1,
            Closed = 2,
            Frozen = 3,
            Suspended = 4
        }

        public enum NonFarmLevelType
        {
            Account = 1,
            Farm = 2,
            Both = 3
        }
    }
}
