/*
 * Wraps a GL account DTO as one grid row. It turns the DTO's boolean flags into display strings
 * and keeps the DTO so an edit can start from the full record.
 */
using LorvoVel.Shared.Dtos.GLAccountDtos;
using LorvoVel.Shared.Utilities;

namespace LorvoVel.BlazorWasm.Features.GLAccounts.ViewModels
{
    public class GLAccountGridItemViewModel
    {
        public GLAccountGridItemViewModel(GLAccountOutDto dto)
        {
            // A null DTO throws at once, since the edit path later reads Dto.
            Dto = dto ?? throw new ArgumentNullException(nameof(dto));
            FeeRate = dto.FeeRate;
            // ToYesNo turns each flag into text for its grid column.
            Inventory = dto.Inventory.ToYesNo();
            Summarize = dto.Summarize.ToYesNo();
            OperatingAccount = dto.OperatingAccount.ToYesNo();
            Taxable = dto.Taxable.ToYesNo();
            Misc1099 = dto.Misc1099.ToYesNo();
            BudgetSummary = dto.BudgetSummary.ToYesNo();
        }

        // public properties used for binding

        public GLAccountOutDto Dto { get; set; }
        public decimal FeeRate { get; set; }
        public string? Inventory { get; set; }
        public string? Summarize { get; set; }
        public string? BudgetSummary { get; set; }
        public string? OperatingAccount { get; set; }
        public string? Taxable { get; set; }
        public string? Misc1099 { get; set; }
    }
}
