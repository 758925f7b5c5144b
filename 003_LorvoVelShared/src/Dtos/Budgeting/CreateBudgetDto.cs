/*
 * A new budget line of an account's year.
 */
namespace LorvoVel.Shared.Dtos.Budgeting;

public class CreateBudgetDto
{
    public int AccountId { get; set; }
    public int? FarmId { get; set; }
    public int BudgetYear { get; set; }
    public int GlAccountId { get; set; }
    public decimal BudgetAmount { get; set; }
}
