/*
 * Supplies the current time to domain code through a replaceable static clock. Current creates a
 * real-time DomainClock on first read unless Register has already installed another IClock, and
 * every static helper reads the time through Current. An instance built with a fixed time always
 * reports that time, so registering one freezes GetUtcNow and all the date helpers.
 */
namespace LorvoVel.Domain
{
    public class DomainClock : IClock
    {
        private readonly DateTimeOffset? _initUtcNow;
        private static IClock? _current;
        public DateTimeOffset UtcNow => _initUtcNow ?? DateTimeOffset.UtcNow;
        public static IClock Current => _current ??= new DomainClock();
        public static void Register(IClock clock) => _current = clock;
        public static DateTimeOffset GetUtcNow() => Current.UtcNow;
        /// <summary>
        /// Converts to the machine's local time zone, so the year and month used by the date
        /// helpers depend on that zone.
        /// </summary>
        public static DateTime GetLocal() => GetUtcNow().LocalDateTime;
        public DomainClock() { }

        public DomainClock(bool register) {
            if (register)
                Register(this);
        }

        public DomainClock(DateTimeOffset utcNow)
        {
            _initUtcNow = utcNow;
        }

        public static DateTime GetJanuary1st(int? year = null)
        {
            return new DateTime(year ?? GetLocal().Year, 1, 1);
        }

        public static DateTime GetDecember31st(int? year = null)
        {
            return new DateTime(year ?? GetLocal().Year, 12, 31);
        }

        public static DateTime Get1stOfTheMonth()
        {
            var local = GetLocal();
            return new DateTime(local.Year, local.Month, 1);
        }

        public static DateTime GetLastOfTheMonth()
        {
            // Takes the first of the next month and steps back one day, so the result is the 28th,
            // 29th, 30th or 31st, whichever the current local month needs.
            return Get1stOfTheMonth().AddMonths(1).AddDays(-1);
        }
    }
}
