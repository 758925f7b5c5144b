/*
 * A department's balancing of one day.
 */
namespace LorvoVel.Shared.Dtos.DepartmentBalancing;

/// <summary>
/// This is one department's balancing for a processing date. The field prefixes group the figures
/// into cash management, income, expenses, miscellaneous fees and fee details. Each group ends in
/// its own total, and the ending cash balance is set beside the cash balance taken from the farms.
/// </summary>
public class DepartmentBalancingDto
{
    public int Id { get; set; }
    public DateTime ProcessingDate { get; set; }
    public DateTime? LastModifiedDate { get; set; }
    /// <summary>
    /// When this is true, the day has been submitted.
    /// </summary>
    public bool IsSubmitted { get; set; }
    public decimal PreviousCashBalance { get; set; }
    public decimal CashManagementPurchases { get; set; }
    public decimal CashManagementSales { get; set; }
    public decimal CashManagementTotal { get; set; }
    public decimal IncomeDeposits { get; set; }
    public decimal IncomeEscrow { get; set; }
    public decimal IncomeInterest { get; set; }
    public decimal IncomeNonCheckItems { get; set; }
    public decimal IncomeTotal { get; set; }
    public decimal ExpensesDisbursements { get; set; }
    public decimal ExpensesEscrow { get; set; }
    public decimal ExpensesNonExpenseItems { get; set; }
    public decimal ExpensesTotal { get; set; }
    public decimal MiscAutoFees { get; set; }
    public decimal MiscManualFees { get; set; }
    public decimal MiscTotal { get; set; }
    public decimal EndingCashBalance { get; set; }
    public decimal CashBalanceFromFarm { get; set; }
    public decimal Difference { get; set; }
    /// <summary>
    /// The fee detail fields come in Auto and Manual pairs, one pair each for the previous balance,
    /// the current balance and the total fees.
    /// </summary>
    public decimal FeeDetailsPreviousBalanceAuto { get; set; }
    public decimal FeeDetailsPreviousBalanceManual { get; set; }
    public decimal FeeDetailsCurrentBalanceAuto { get; set; }
    public decimal FeeDetailsCurrentBalanceManual { get; set; }
    public decimal FeeDetailsTotalFeesAuto { get; set; }
    public decimal FeeDetailsTotalFeesManual { get; set; }
    /// <summary>
    /// The detail list and the asset balance start initialised, so a new instance never has either
    /// one as null.
    /// </summary>
    public List<CashManagementDetailDto> CashManagementDetails { get; set; } = new();
    public DepartmentAssetBalanceDto AssetBalance { get; set; } = new();
}
