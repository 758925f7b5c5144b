/*
 * The factors budgets are calculated with.
 */
namespace LorvoVel.Shared.Dtos.Budgeting;

/// <summary>
/// These are budgeting factors per department and budget year, with an optional officer. The factor
/// values are doubles, unlike the decimal amounts of the budget records.
/// </summary>
public class BudgetFactorDto
{
    public int Id { get; set; }
    public int DepartmentId { get; set; }
    public int? OfficerId { get; set; }
    public int BudgetYear { get; set; }
    public double CropOperatingExpenses { get; set; }
    public double OtherOperatingExpenses { get; set; }
    public double GovernmentPayments { get; set; }
    public double RealEstateTaxes { get; set; }
}
