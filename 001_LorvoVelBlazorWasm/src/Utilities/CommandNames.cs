/*
 * String constants that identify commands; the string values, not the constant names, are the
 * identifiers, so changing a value changes which command it refers to.
 */
namespace LorvoVel.BlazorWasm.Utilities;

public class CommandNames
{
    #region Commands
    public const string NewFarmCommandName = "add-farm";
    public const string NewPostTransactionCommandName = "add-post-transaction";
    public const string NewTaxBillCommandName = "add-tax-bill";
    public const string AddAdjustProjectedYield = "add-adjust-projected-yield";
    public const string AddSalesCommitments = "add-sales-commitments";
    public const string AdjustSalesCommitments = "adjust-sales-commitments";
    public const string AddActualInventory = "add-actual-inventory";
    public const string AdjustActualInventory = "adjust-actual-invenotry";
    public const string InterestRatesCommandName = "interest-rates";
    public const string OpenHolidaysModal = "open-holidays-modal";
    public const string ManualCheckCommandName = "add-manual-check";
    public const string CreateBudget = "create-budget";
    public const string UpdateLandValue = "update-land-value";
    public const string UpdateInvestmentValues = "update-investment-values";
    /// <summary>
    /// Unlike the other values, this one is capitalized and not hyphenated.
    /// </summary>
    public const string OpenHangfire = "Hangfire";
    #endregion
}
