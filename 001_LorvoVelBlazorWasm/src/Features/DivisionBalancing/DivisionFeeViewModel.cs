/*
 * Holds division fee rows in comparer order and totals the rows not marked deleted. Added rows are
 * flagged as manually created. Removal either drops a new row or marks a saved one deleted.
 */
namespace LorvoVel.BlazorWasm.Features.DivisionBalancing;

public class DivisionFeeViewModel
{
    private readonly IList<DivisionBalanceItem> _balances;

    public DivisionFeeViewModel()
    {
        _balances = new List<DivisionBalanceItem>();
    }

    public DivisionFeeViewModel(IEnumerable<DivisionBalanceItem> divisionBalances)
    {
        _balances = divisionBalances.OrderBy(b => b, new DivisionItemComparer()).ToList();
    }

    /// <summary>
    /// Deferred, so each total re-filters the current backing list.
    /// </summary>
    public IEnumerable<DivisionBalanceItem> DivisionBalances => _balances.Where(b => !b.IsDeleted);
    public decimal PreviousFeeTotal => DivisionBalances.Sum(b => b.PreviousFeeBalance);
    public decimal LessFeesTransferredTotal => DivisionBalances.Sum(b => b.LessFeesTransferred);
    public decimal EndingFeeBalanceTotal => DivisionBalances.Sum(b => b.EndingFeeBalance);
    /// <summary>
    /// Returns the backing list, including rows marked deleted.
    /// </summary>
    public IList<DivisionBalanceItem> GetAll() => _balances;
    public void Add() => _balances.Add(new DivisionBalanceItem { IsManuallyCreated = true });

    /// <summary>
    /// A row with zero Id is dropped from the list. Any other row is kept and only marked deleted.
    /// </summary>
    public void Remove(DivisionBalanceItem balance)
    {
        if (balance.IsNew)
        {
            _balances.Remove(balance);
        }
        else
        {
            balance.IsDeleted = true;
        }
    }
}
