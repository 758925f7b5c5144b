/*
 * The factors budgets are calculated with.
 */
namespace LorvoVel.Shared.Dtos.Budgeting;

public class BudgetFactorDto
{
}
