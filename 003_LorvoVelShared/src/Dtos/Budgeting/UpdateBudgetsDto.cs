/*
 * The changed and added budget lines of an account's year.
 */
namespace LorvoVel.Shared.Dtos.Budgeting;

public class UpdateBudgetsDto
{
    public int AccountId { get; set; }
    public int BudgetYear { get; set; }
    public List<CreateBudgetDto> CreateBudgets { get; set; }
    public Dictionary<int, decimal> BudgetAmountUpdates { get; set; }
}
