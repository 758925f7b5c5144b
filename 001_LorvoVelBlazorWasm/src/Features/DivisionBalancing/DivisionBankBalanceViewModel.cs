/*
 * Manages a division's bank balance rows and the accounts that can still be added. Rows set with
 * IsDeleted stay in the backing list but are hidden from every view except GetAll. DDA rows and
 * adjustment rows are separate views over the same list.
 */
using LorvoVel.Shared.Dtos;

namespace LorvoVel.BlazorWasm.Features.DivisionBalancing;

public class DivisionBankBalanceViewModel
{
    private readonly IList<LookupWithEnableDto> _accounts;
    /// <summary>
    /// Includes rows marked IsDeleted; Remove depends on this to keep saved rows.
    /// </summary>
    private readonly IList<DivisionBankBalanceItem> _balances;

    public DivisionBankBalanceViewModel()
    {
        _accounts = new List<LookupWithEnableDto>();
        _balances = new List<DivisionBankBalanceItem>();
    }
    
    public DivisionBankBalanceViewModel(
        IEnumerable<DivisionBankBalanceItem> bankBalances,
        IEnumerable<LookupWithEnableDto> bankAccounts)
    {
        _balances = bankBalances.OrderBy(b => b, new DivisionItemComparer()).ToList();
        _accounts = bankAccounts.ToList();
    }

    /// <summary>
    /// Builds a new filtered list on each read, so adding to the result does not change the stored
    /// rows.
    /// </summary>
    public IList<DivisionBankBalanceItem> Balances => _balances.Where(b => !b.IsDeleted).ToList();
    /// <summary>
    /// Offers only accounts with no visible balance. Once a row is marked deleted, its account is
    /// offered again.
    /// </summary>
    public IList<LookupWithEnableDto> BankAccounts => _accounts.Where(a => Balances.All(b => b.BankAccountId != a.Id)).ToList();
    public IEnumerable<DivisionBankBalanceItem> DdaBalances => GetDdaBalances();

    /// <summary>
    /// Any visible row requires consolidated, cash and cdNtnl rows, or First throws. They are
    /// listed in that fixed order, followed by manually added rows that have no adjustment type.
    /// </summary>
    private IEnumerable<DivisionBankBalanceItem> GetDdaBalances()
    {
        const int cash = 1;
        const int consolidated = 2;
        const int cdNtnl = 3;
        
        if (!Balances.Any())
        {
            return Enumerable.Empty<DivisionBankBalanceItem>();
        }

        var balances = new List<DivisionBankBalanceItem>
        {
            Balances.First(b => b.BankAccountId == consolidated),
            Balances.First(b => b.BankAccountId == cash),
            Balances.First(b => b.BankAccountId == cdNtnl)
        };
        
        balances.AddRange(Balances.Where(b => b is { AdjustmentTypeId: null, IsManuallyCreated: true }));
        
        return balances;
    }

    public IEnumerable<DivisionBankBalanceItem> AdjustedBalances => Balances.Where(b => b.AdjustmentTypeId.HasValue);
    public decimal DdaAccountTotal => DdaBalances.Sum(b => b.Balance);
    /// <summary>
    /// Sums every visible row, including DDA rows and adjustments.
    /// </summary>
    public decimal AdjustedAccountTotal => Balances.Sum(b => b.Balance);
    /// <summary>
    /// Returns the backing list itself, including rows marked deleted.
    /// </summary>
    public IList<DivisionBankBalanceItem> GetAll() => _balances;
    /// <summary>
    /// For example, Name "Cash" and number "42" give "Cash #42". A missing number gives just the
    /// name.
    /// </summary>
    public string FormatDdaAccountName(DivisionBankBalanceItem balance) =>
        balance.BankAccountNumber is not null ? $"{balance.Name} #{balance.BankAccountNumber}" : balance.Name!;
    public int? SelectedBankAccountId { get; set; }
    /// <summary>
    /// The selected id must belong to an account that BankAccounts still offers, or First throws.
    /// The selection is cleared after the row is added.
    /// </summary>
    public void AddDdaBalance()
    {
        if (SelectedBankAccountId is not null)
        {
            var dda = BankAccounts.First(a => a.Id == SelectedBankAccountId.Value);
            _balances.Add(new DivisionBankBalanceItem
            {
                IsManuallyCreated = true,
                Name = dda.Name, 
                BankAccountId = dda.Id, 
                BankAccountNumber = dda.Code
            });
            SelectedBankAccountId = null;
        }
    }
    /// <summary>
    /// An adjustment row has no account, so it appears in AdjustedBalances but not in DdaBalances.
    /// </summary>
    public void AddAdjustment() => _balances.Add(new DivisionBankBalanceItem
    {
        IsManuallyCreated = true,
        AdjustmentTypeId = 3
    });

    public void Remove(DivisionBankBalanceItem balance)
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
