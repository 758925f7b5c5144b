/*
 * Prepares division balance rows for display by dropping manually created rows and ordering the
 * rest with DivisionItemComparer. Each total sums one column over that sequence.
 */
namespace LorvoVel.BlazorWasm.Features.DivisionBalancing;

public class DivisionBalancingViewModel
{
    public DivisionBalancingViewModel()
    {
        DivisionBalances = Enumerable.Empty<DivisionBalanceItem>();
    }
    
    public DivisionBalancingViewModel(IEnumerable<DivisionBalanceItem> divisionBalances)
    {
        // The query is deferred, so every total re-runs the filter and the sort against the source
        // sequence rather than a stored copy.
        DivisionBalances = divisionBalances
            .Where(b => !b.IsManuallyCreated)
            .OrderBy(b => b, new DivisionItemComparer());
    }

    public IEnumerable<DivisionBalanceItem> DivisionBalances { get; }
    public decimal PreviousBalanceTotal => DivisionBalances.Sum(b => b.PreviousCashBalance);
    public decimal CashManagementTotal => DivisionBalances.Sum(b => b.CashManagement);
    public decimal DepositsTotal => DivisionBalances.Sum(b => b.Deposits);
    public decimal ChecksIssuedTotal => DivisionBalances.Sum(b => b.ChecksIssued);
    public decimal EscrowDepositsTotal => DivisionBalances.Sum(b => b.EscrowDeposits);
    public decimal EscrowChecksIssuedTotal => DivisionBalances.Sum(b => b.EscrowChecksIssued);
    public decimal FeesTakenTodayTotal => DivisionBalances.Sum(b => b.FeesTakenToday);
    public decimal MiscItemsTotal => DivisionBalances.Sum(b => b.MiscItems);
    public decimal EndingCashBalanceTotal => DivisionBalances.Sum(b => b.EndingCashBalance);
}
