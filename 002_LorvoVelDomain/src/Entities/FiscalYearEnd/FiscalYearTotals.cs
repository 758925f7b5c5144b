/*
 * Holds four decimal totals for a fiscal year: income and expense, plus operation income and
 * operation expense.
 */
namespace LorvoVel.Domain.Entities.FiscalYearEnd;
public class FiscalYearTotals
{
    public decimal Income { get; set; }
    public decimal Expense { get; set; }
    public decimal OperationIncome { get; set; }
    public decimal OperationExpense { get; set; }
}
