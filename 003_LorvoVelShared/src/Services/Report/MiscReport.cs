/*
 * Request body that ReportService.GetMisc1099Report posts to misc-1099, carrying a
 * MiscReportCondition together with the system date and date format string.
 */
namespace LorvoVel.Shared.Services.Report;

public class MiscReport : ReportBase
{
    public MiscReportCondition Condition { get; }
    public DateTime SystemDate { get; }
    public string DateFormat { get; }

    public MiscReport(MiscReportCondition condition, DateTime systemDate, string dateFormat)
    {
        Condition = condition;
        SystemDate = systemDate;
        DateFormat = dateFormat;
    }
}
