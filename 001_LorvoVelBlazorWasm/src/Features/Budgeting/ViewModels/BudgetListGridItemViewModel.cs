/*
 * Holds one budget row for the budget grid, copying every field of a server budget record into
 * settable properties that the grid binds to and edits. The parameterless constructor leaves all
 * values at their defaults.
 */
using LorvoVel.Shared.Dtos.Budgeting;

namespace LorvoVel.BlazorWasm.Features.Budgeting.ViewModels;

public class BudgetListGridItemViewModel
{
    public BudgetListGridItemViewModel()
    {
    }

    /// <summary>
    /// Copies the record field by field. The prior-year amounts stay nullable, so a missing year
    /// stays null rather than becoming zero.
    /// </summary>
    public BudgetListGridItemViewModel(BudgetOutDto dto)
    {
        Id = dto.Id;
        GlAccountId = dto.GlAccountId;
        GlAccountNumber = dto.GlAccountNumber;
        GlAccountType = dto.GlAccountType;
        GLAccountName = dto.GLAccountName;
        StatementLine = dto.StatementLine;
        BudgetAmount = dto.BudgetAmount;
        PriorYear3 = dto.PriorYear3;
        PriorYear2 = dto.PriorYear2;
        PriorYear1 = dto.PriorYear1;
        ThreeYearsAvg = dto.ThreeYearsAvg;
    }

    public int Id { get; set; }
    public int GlAccountId { get; set; }
    public int GlAccountNumber { get; set; }
    public int GlAccountType { get; set; }
    public string GLAccountName { get; set; }
    public int StatementLine { get; set; }
    public decimal BudgetAmount { get; set; }
    public decimal? PriorYear3 { get; set; }
    public decimal? PriorYear2 { get; set; }
    public decimal? PriorYear1 { get; set; }
    public decimal ThreeYearsAvg { get; set; }
}
