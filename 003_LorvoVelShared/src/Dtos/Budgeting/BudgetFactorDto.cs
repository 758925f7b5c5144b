/*
 * The factors budgets are calculated with.
 */
namespace LorvoVel.Shared.Dtos.Budgeting;

public class BudgetFactorDto
{
    public int Id { get; set; }
    public int DepartmentId { get; set; }
    public int? OfficerId { get; set; }
    public int BudgetYear { get; set; }
    public decimal CropOperatingExpenses { get; set; }
    public decimal OtherOperatingExpenses { get; set; }
    public decimal GovernmentPayments { get; set; }
    public decimal RealEstateTaxes { get; set; }
}
