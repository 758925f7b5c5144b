/*
 * Pairs a farm income and expense budget condition with a system date and a date format in a
 * ReportBase request fixed at construction.
 */
namespace LorvoVel.Shared.Services.Report;

public class FarmIncomeExpenseBudgetReport : ReportBase
{
    public FarmIncomeExpenseBudgetReportCondition Condition { get; }
    public DateTime SystemDate { get; }
    public string DateFormat { get; }

    public FarmIncomeExpenseBudgetReport(FarmIncomeExpenseBudgetReportCondition condition, DateTime systemDate, string dateFormat)
    {
        Condition = condition;
        SystemDate = systemDate;
        DateFormat = dateFormat;
    }
}
