/*
 * A request to generate the budgets of a department's tax year.
 */
namespace LorvoVel.Shared.Dtos.Budgeting;

public class CalculateBudgetDto
{
}
