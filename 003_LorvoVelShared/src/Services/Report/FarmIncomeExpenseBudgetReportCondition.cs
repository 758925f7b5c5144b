/*
 * Settable filter for the farm income and expense budget report: a required department and budget
 * year, with optional officer, account and farm ids.
 */
namespace LorvoVel.Shared.Services.Report;

public class FarmIncomeExpenseBudgetReportCondition
{
    public FarmIncomeExpenseBudgetReportCondition(int departmentId, int? officerId, int? accountId, int? farmId, int budgetYear)
    {
        DepartmentId = departmentId;
        OfficerId = officerId;
        AccountId = accountId;
        FarmId = farmId;
        // The budget year is a plain int, and the constructor applies no range check.
        BudgetYear = budgetYear;
    }

    public int DepartmentId { get; set; }
    public int? OfficerId { get; set; }
    public int? AccountId { get; set; }
    public int? FarmId { get; set; }
    public int BudgetYear { get; set; }
}
