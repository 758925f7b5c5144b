/*
 * A budget line of an account's year: the GL account, the budget amount and the prior years'
 * actuals.
 */
namespace LorvoVel.Shared.Dtos.Budgeting;

public class BudgetOutDto
{
    public int Id { get; set; }
    public int GlAccountId { get; set; }
    public int GlAccountNumber { get; set; }
    public string GLAccountName { get; set; }
    public int GlAccountType { get; set; }
    public int StatementLine { get; set; }
    public decimal BudgetAmount { get; set; }
    public decimal PriorYear1 { get; set; }
    public decimal PriorYear2 { get; set; }
    public decimal PriorYear3 { get; set; }
    public decimal ThreeYearsAvg { get; set; }
}
