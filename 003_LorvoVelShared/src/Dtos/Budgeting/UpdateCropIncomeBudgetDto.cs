/*
 * The owner share and price of a farm's crop income budget for one security.
 */
namespace LorvoVel.Shared.Dtos.Budgeting;

public class UpdateCropIncomeBudgetDto
{
    public int AccountId { get; set; }
    public int BudgetYear { get; set; }
    public int FarmId { get; set; }
    public int SecurityId { get; set; }
    public decimal? OwnerShare { get; set; }
    public decimal? OwnerPrice { get; set; }
}
