namespace LorvoVel.Shared.Domain;

/// <summary>
/// The tax year of an account that a date falls in. The year ends with the account's tax year end
/// month (December where it has none) and starts the month after; a year the account was opened
/// in starts on its open date.
/// </summary>
public class AccountTaxYearStart
{
    public AccountTaxYearStart(int? taxYearEndMonth, DateTimeOffset openDate, DateTime date)
    {
        var startMonth = (taxYearEndMonth ?? 12) % 12 + 1;
        var start = new DateTime(date.Year, startMonth, 1);
        if (start > date.Date) start = start.AddYears(-1);
        EndDate = start.AddYears(1).AddDays(-1);
        StartDate = openDate.LocalDateTime.Date > start ? openDate.LocalDateTime.Date : start;
    }

    public DateTime StartDate { get; }
    public DateTime EndDate { get; }
}
