/*
 * A request to generate the budgets of a department's tax year.
 */
namespace LorvoVel.Shared.Dtos.Budgeting;

public class CalculateBudgetDto
{
    public int DepartmentId { get; set; }
    public int? OfficerId { get; set; }
    public int BudgetYear { get; set; }
    public bool Recalc { get; set; }
}
