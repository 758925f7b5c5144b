/*
 * Lets a user post a money market interest transaction, or view an existing one, for one money
 * market security. Choosing a security loads its date range and clears earlier results in the
 * background. CalculateInterest then fetches per-account interest into _accountInterests, which
 * ReadItemsAsync groups into one grid row per department, and ShowDetails uses the same data for
 * its detail dialog. SaveAsync turns those rows back into one transaction item per account.
 * UpdateFrom restores a saved transaction from its metadata and skips the background reset.
 */
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Features.Transactions.ViewModels;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared;
using LorvoVel.Shared.Dtos.MoneyMarketDtos;
using LorvoVel.Shared.Dtos.SecurityDtos;
using LorvoVel.Shared.Dtos.TransactionDtos;
using LorvoVel.Shared.Extensions;
using LorvoVel.Shared.Queries;
using Microsoft.AspNetCore.Components.Forms;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels;

public class MoneyMarketInterestTransactionViewModel : TransactionAddViewModelBase
{
    private readonly SecurityService _securityService;
    private readonly MoneyMarketService _moneyMarketService;

    /// <summary>
    /// Backing field for SecurityId; UpdateFrom writes it directly so that loading a saved
    /// transaction does not start the reset in OnSecurityChangedAsync.
    /// </summary>
    private int? _securityId;
    /// <summary>
    /// Per-account results from the last calculation or from saved metadata; it is the single
    /// source for grid rows, the details dialog and the metadata that is saved.
    /// </summary>
    private ICollection<AccountInterestDto> _accountInterests = new List<AccountInterestDto>();
    /// <summary>
    /// Department rows built by ReadItemsAsync; SaveAsync and RecalculateTotalCheckAmount read
    /// these rows, not _accountInterests, so they see check amounts edited in the grid.
    /// </summary>
    private ICollection<MoneyMarketInterestGridItemViewModel> _gridItems = new List<MoneyMarketInterestGridItemViewModel>();
    private readonly ErrorHandler _errorHandler;
    private readonly ILoaderAccessor _loaderAccessor;

    public MoneyMarketInterestTransactionViewModel(MoneyMarketService moneyMarketService, SecurityService securityService, IPostTransactionAddViewModel postTransactionAddViewModel, 
        TransactionsService postTransactionService, TransactionsMediator transactionsMediator, IErrorHandlerAccessor errorHandlerAccessor, JSHelper JSHelper, 
        ILoaderAccessor loaderAccessor
    ) : base(postTransactionAddViewModel, postTransactionService, transactionsMediator, JSHelper, loaderAccessor)
    {
        _securityService = securityService;
        _moneyMarketService = moneyMarketService;
        MoneyMarketInterestDetails = new MoneyMarketInterestDetailsViewModel();
        _errorHandler = errorHandlerAccessor.ErrorHandler;
        // Bound to this instance so that EditContext.Validate in CalculateInterest checks this
        // view model's own properties.
        EditContext = new EditContext(this);
        _loaderAccessor = loaderAccessor;
    }

    public MoneyMarketInterestDetailsViewModel MoneyMarketInterestDetails { get; set; }
    public NorroLin<MoneyMarketInterestGridItemViewModel> Grid { get; set; }

    public int DepartmentId { get; set; }
    public ICollection<AccountInterestDto> AccountInterests => _accountInterests;

    public int? SecurityId 
    { 
        get => _securityId;
        set
        {
            _securityId = value;
            // Runs without being awaited, so the setter returns before the dates load;
            // OnSecurityChangedAsync drops its results if the selection has changed in the
            // meantime.
            Task.Run(() => OnSecurityChangedAsync(value));
        }
    }
    public DateTime DateFrom { get; set; }
    public DateTime DateTo { get; set; }
    public decimal EstimatedInterest { get; set; }

    public override int OperationTypeId => (int)OperationTypeCode.MoneyMarketInterest;

    public ICollection<SecurityOutDto> Securities { get; set; }
    public decimal? TotalActualInterest { get; set; }
    /// <summary>
    /// For example, a TotalActualInterest of 105.50 with an EstimatedInterest of 100 gives 5.50;
    /// the result stays null until an actual total exists.
    /// </summary>
    public decimal? TotalDifference => TotalActualInterest is not null ? TotalActualInterest - EstimatedInterest : null;
    
    public decimal? ActualInterest { get; set; }
    public decimal? Difference 
    {
        get => ActualInterest is not null ? ActualInterest - EstimatedInterest : null;
        // Assignments are ignored, so the value is always derived from ActualInterest and
        // EstimatedInterest.
        set { }
    }
    public decimal? TotalCheckAmount { get; set; }

    public async Task InitializeAsync()
    {
        // Reset runs first, and its null SecurityId schedules the clearing of dates and totals
        // before the securities list is loaded.
        Reset();
        Securities = await GetSecuritiesAsync();
        RefreshContext();
        StateHasChanged();
    }

    private async Task<ICollection<SecurityOutDto>> GetSecuritiesAsync()
    {
        var filters = new List<QueryFilter>
        {
            new ("Type.Id", "eq", SharedConstants.SecurityTypes.MoneyMarketInstrument)
        };
        var searchRequest = new SearchRequest(0, 0, null, filters);
        var response = await _securityService.SearchAsync(searchRequest);
        // If the search returns no response, the list is empty rather than null.
        return response?.Items.ToList() ?? new List<SecurityOutDto>();
    }

    public override async Task<bool> SaveAsync()
    {
        // Actual interest must be entered before posting; without it the user sees an error and
        // nothing is sent.
        if (ActualInterest is null)
        {
            _errorHandler.ShowErrorMessage("Actual Interest is required");
            return false;
        }
        
        var items = new List<MoneyMarketInterestTransactionItemDto>();
        
        // Each account in each department row becomes one item, and its amount is the account's
        // check amount, or zero if none is set.
        foreach (var row in _gridItems)
        {
            var detailItems = row.AccountInterests;
            foreach (var detailItem in detailItems)
            {
                var item = new MoneyMarketInterestTransactionItemDto
                {
                    DepartmentId = row.DepartmentId,
                    DepartmentName = row.DepartmentName,
                    AccountId = detailItem.AccountId,
                    AccountName = detailItem.AccountName,
                    GlAccountId = detailItem.GlAccountId,
                    Description = detailItem.SecurityName,
                    Amount = detailItem.CheckAmount!.GetValueOrDefault()
                };
                items.Add(item);
            }
        }
        
        // Requires SecurityId to be set. The metadata keeps the dates, totals and account
        // interests so that UpdateFrom can rebuild the view later.
        var transaction = new MoneyMarketInterestTransactionDto
        {
            SecurityId = SecurityId!.Value,
            Items = items,
            ActualAmount = ActualInterest!.Value,
            Metadata = new MoneyMarketInterestTransactionMetadataDto
            {
                SecurityId = SecurityId!.Value,
                DateFrom = DateFrom.ToUtcDate(),
                DateTo = DateTo.ToUtcDate(),
                EstimatedInterest = EstimatedInterest,
                ActualInterest = ActualInterest!.Value,
                AccountInterests = _accountInterests
            }
        };

        // A non-null result from the service counts as posted, and only then is the mediator
        // notified.
        var posted = await PostTransactionService.CreateMoneyMarketInterestTransactionAsync(transaction) is not null;
        if (posted)
        {
            TransactionsMediator.NotifyStateChanged();
        }
        
        return posted;
    }

    public override void Reset()
    {
        Mode = ModalMode.Add;
        // Goes through the setter, so the background security-change handling also clears the
        // dates, totals and rows.
        SecurityId = null;
    }

    public async Task CalculateInterest()
    {
        if (SecurityId is null) return;
        
        // The loader is hidden in finally, so it closes even if the service call throws.
        if (EditContext.Validate())
        {
            _loaderAccessor.Loader.Show("Calculating Interests...");
            try
            {
                var result = await _moneyMarketService.GetMoneyMarketInterestAsync(SecurityId.Value,
                    DateOnly.FromDateTime(DateFrom), 
                    DateOnly.FromDateTime(DateTo),
                    ActualInterest);
                // The account interests are replaced first, so the grid rebind that follows groups
                // the new results.
                UpdateAccountInterests(result.AccountInterests);
                await Grid.RebindAsync();
            }
            finally
            {
                _loaderAccessor.Loader.Hide();
            }
        }
    }

    public async Task ReadItemsAsync(GridReadEventArgs args)
    {
        if (SecurityId is null) return;

        // Rows are grouped by department id and name and then ordered by name. For CheckAmount, if
        // any account has a Check, the row uses the sum of those checks. For example, checks of 40
        // and null give 40. With no checks, the row falls back to the summed actual interest, or
        // null while ActualInterest is empty.
        var items = _accountInterests.GroupBy(a => new { a.DepartmentId, a.DepartmentName }).OrderBy(d => d.Key.DepartmentName).ToList();
        _gridItems = items.Select(d => new MoneyMarketInterestGridItemViewModel
        {
            DepartmentName = d.Key.DepartmentName,
            DepartmentId = d.Key.DepartmentId,
            AccountInterests = d.ToList(),
            EstimatedInterest = d.Sum(i => i.EstimatedInterest),
            ActualInterest = ActualInterest is null ? null : d.Sum(i => i.ActualInterest),
            CheckAmount = d.Where(i => i.Check.HasValue).Select(i => i.Check.Value).Any() 
                ? d.Where(i => i.Check.HasValue).Select(i => i.Check.Value).Sum()
                : ActualInterest is null ? null : d.Sum(i => i.ActualInterest),
            Difference = ActualInterest is null ? null : d.Sum(i => i.Difference),
            OnCheckAmount = RecalculateTotalCheckAmount
        }).ToList();

        // The total equals the row count, so every department row is returned without paging.
        args.Data = _gridItems;
        args.Total = _gridItems.Count;

        await Task.CompletedTask;
    }

    public void ShowDetails(MoneyMarketInterestGridItemViewModel item)
    {
        // First throws unless the selected security is in the loaded Securities list.
        var security = Securities.First(i => i.Id == SecurityId);
        // Detail lines come from _accountInterests rather than from the row's edited check
        // amounts.
        var accountInterests = _accountInterests.Where(i => i.DepartmentId == item.DepartmentId).ToList();
        var items = new List<MoneyMarketInterestDetailItemViewModel>();
        foreach (var accountInterest in accountInterests)
        {
            var itemVm = new MoneyMarketInterestDetailItemViewModel
            {
                Account = accountInterest.AccountName,
                EstimatedInterest = accountInterest.EstimatedInterest.ToString("C2"),
                ActualInterest = accountInterest.ActualInterest?.ToString("C2"),
                CheckAmount = accountInterest.Check.GetValueOrDefault(),
                Difference = accountInterest.Difference?.ToString("C2")
            };
            items.Add(itemVm);
        }

        // A new, visible details model replaces the previous one, and it is given StateHasChanged
        // so it can refresh this view.
        MoneyMarketInterestDetails = new MoneyMarketInterestDetailsViewModel
        {
            Title = item.DepartmentName + ", " + security.DisplayName,
            DateRangeLabel = "Date Range: " + DateFrom.ToString("MM/dd/yyyy") + " - " + DateTo.ToString("MM/dd/yyyy"),
            StateHasChanged = StateHasChanged,
            IsVisible = true,
            Items = items
        };
        
        StateHasChanged();
    }
    
    private void RecalculateTotalCheckAmount()
    {
        // Rows with a null CheckAmount add nothing, and if every row is null the total is zero.
        TotalCheckAmount = _gridItems.Sum(i => i.CheckAmount);
        StateHasChanged();
    }
        
    private void UpdateAccountInterests(ICollection<AccountInterestDto> accountInterestDtos)
    {
        _accountInterests = accountInterestDtos;
        EstimatedInterest = accountInterestDtos.Sum(a => a.EstimatedInterest);
        TotalActualInterest = accountInterestDtos.Sum(a => a.ActualInterest);
        // The check total starts equal to the actual total, and row check edits then change it
        // through RecalculateTotalCheckAmount.
        TotalCheckAmount = TotalActualInterest;
        
        StateHasChanged();
    }
    
    private async Task OnSecurityChangedAsync(int? securityId)
    {
        // When no security is selected, both dates become DateOnly.MinValue and no service call is
        // made.
        var dateFrom = securityId.HasValue ? await _moneyMarketService.GetDateFromAsync(securityId.Value) : DateOnly.MinValue;
        var dateTo = securityId.HasValue ? await _moneyMarketService.GetDateToAsync(securityId.Value) : DateOnly.MinValue;
        // Both fetches are awaited before this check, so a selection changed during them leaves
        // the newer selection's state untouched.
        if (securityId != _securityId) return;
        DateFrom = dateFrom.ToDateTime();
        DateTo = dateTo.ToDateTime();
        ActualInterest = null;
        EstimatedInterest = 0;
        TotalActualInterest = null;
        TotalCheckAmount = null;
        _accountInterests = new List<AccountInterestDto>();
        _gridItems = new List<MoneyMarketInterestGridItemViewModel>();
        
        StateHasChanged();
        if (Grid is not null) await Grid.RebindAsync();
    }
    
    public void UpdateFrom(MoneyMarketInterestTransactionDto transaction, ModalMode mode, int sequenceNumber)
    {
        TransactionSequenceNumber = sequenceNumber;
        Mode = mode;
        // The field is set directly so that the asynchronous reset cannot wipe the values restored
        // below.
        _securityId = transaction.SecurityId;
        // Loaded transactions are always shown as Posted, and a missing reversal flag becomes 0.
        TransactionStatusId = (int)TransactionStatusEnum.Posted;
        ReversalFlagId = transaction.ReversalFlagId ?? 0;

        // If there is no metadata, the dates and interest values are left as they were; otherwise
        // the metadata's SecurityId replaces the transaction's.
        if (transaction.Metadata is not null)
        {
            _securityId = transaction.Metadata.SecurityId;
            DateFrom = transaction.Metadata.DateFrom;
            DateTo = transaction.Metadata.DateTo;
            EstimatedInterest = transaction.Metadata.EstimatedInterest;
            ActualInterest = transaction.Metadata.ActualInterest;
            UpdateAccountInterests(transaction.Metadata.AccountInterests);
        }
        
        StateHasChanged();
    }
}
