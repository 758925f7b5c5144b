/*
 * The fee schedule of an account (a step of the account wizard): the fee rates of its GL balances,
 * for all its farms or for one farm. A rate changed in a row, or a bulk change of every rate equal
 * to one value, is saved at once through the fee schedule API.
 */
using AutoMapper;
using LorvoVel.BlazorWasm.Pages.AccountWizard;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos.FarmDtos;
using LorvoVel.Shared.Dtos.GLBalanceDtos;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.GLBalances.ViewModels;

/// <summary>
/// This is an account wizard step. LoadAsync must run before InitializeAsync and before the grid's
/// reads, because both do nothing useful without the stored account id.
/// </summary>
public class FeeScheduleListViewModel : IAccountWizardStepViewModel
{
    /// <summary>
    /// These are the ids of the two FeeScheduleOptions entries. SelectedBalanceOptionId is compared
    /// with SingleFarmOption to decide whether reads are narrowed to one farm.
    /// </summary>
    private const int AllFarmsOption = 1;
    private const int SingleFarmOption = 2;

    private readonly GLBalanceService _glBalanceService;
    private readonly FarmService _farmService;
    private readonly IMapper _mapper;
    private readonly IErrorHandlerAccessor _errorHandlerAccessor;
    private readonly ILoaderAccessor _loaderAccessor;
    private int? _accountId;
    private int _selectedBalanceOptionId = AllFarmsOption;
    private int _selectedFarmId;
    /// <summary>
    /// Holds the rows of the last grid read. ApplyBulk scans only these, so a bulk change reaches
    /// just the rows that are currently loaded.
    /// </summary>
    private List<FeeScheduleGridItemViewModel> _items = new();

    public FeeScheduleListViewModel(GLBalanceService glBalanceService, FarmService farmService, IMapper mapper,
        IErrorHandlerAccessor errorHandlerAccessor, ILoaderAccessor loaderAccessor)
    {
        _glBalanceService = glBalanceService;
        _farmService = farmService;
        _mapper = mapper;
        _errorHandlerAccessor = errorHandlerAccessor;
        _loaderAccessor = loaderAccessor;
    }

    /// <summary>
    /// The no-op defaults let the setters and reads run before the view has wired its callbacks.
    /// </summary>
    public Action StateHasChanged { get; set; } = () => { };
    public Action RebindData { get; set; } = () => { };

    public IReadOnlyList<FeeScheduleOption> FeeScheduleOptions { get; } = new List<FeeScheduleOption>
    {
        new(AllFarmsOption, "All farms"),
        new(SingleFarmOption, "Single farm"),
    };

    public IEnumerable<FarmOutDto> Farms { get; private set; } = new List<FarmOutDto>();
    public bool IsSingleFarmOptionEnabled => SelectedBalanceOptionId == SingleFarmOption;

    public int SelectedBalanceOptionId
    {
        get => _selectedBalanceOptionId;
        // Every change rereads the grid so the rows follow the new scope. Changing the farm while
        // All farms is selected rereads the same rows.
        set { _selectedBalanceOptionId = value; RebindData(); }
    }

    public int SelectedFarmId
    {
        get => _selectedFarmId;
        set { _selectedFarmId = value; RebindData(); }
    }

    public decimal BulkOldFeeRate { get; set; }
    public decimal BulkNewFeeRate { get; set; }

    public Func<GridReadEventArgs, Task> ReadItemsAction => ReadItemsAsync;
    /// <summary>
    /// An edit to one row saves a batch holding just that row.
    /// </summary>
    public Func<FeeScheduleGridItemViewModel, Task> ItemEditAsync => item => SaveItemsAsync(new[] { item });

    public Task LoadAsync(int? accountId = null)
    {
        _accountId = accountId;
        return Task.CompletedTask;
    }

    public async Task InitializeAsync()
    {
        if (_accountId is not int accountId) return;
        Farms = await _farmService.GetAccountFarmsAsync(accountId) ?? new List<FarmOutDto>();
        // Writes the field rather than the property, so no rebind starts here. The first farm is
        // preselected, or 0 when the account has no farms.
        _selectedFarmId = Farms.FirstOrDefault()?.Id ?? 0;
    }

    public async Task ApplyBulk()
    {
        // The match is an exact decimal comparison. With rows at 0.50, 0.50 and 0.75, an old rate
        // of 0.50 and a new rate of 0.60, two rows change. Both are saved in one update call, and
        // then the grid is reread.
        var items = _items.Where(i => i.FeeRate == BulkOldFeeRate).ToList();
        items.ForEach(i => i.FeeRate = BulkNewFeeRate);
        await SaveItemsAsync(items);
        RebindData();
    }

    private async Task ReadItemsAsync(GridReadEventArgs args)
    {
        // Cleared first, so that with no account the grid gets an empty page.
        _items = new();
        if (_accountId.HasValue)
        {
            var request = new FeeScheduleGlBalanceDto
            {
                AccountId = _accountId.Value,
                FarmId = IsSingleFarmOptionEnabled ? SelectedFarmId : null,
            };
            var balances = await _glBalanceService.GetFeeScheduleGlBalancesAsync(request) ?? new List<GLBalanceOutDto>();
            _items = balances.Select(b => new FeeScheduleGridItemViewModel(b, ItemEditAsync)).ToList();
        }

        args.Data = _items;
        args.Total = _items.Count;
        StateHasChanged();
    }

    private async Task SaveItemsAsync(ICollection<FeeScheduleGridItemViewModel> items)
    {
        // An empty batch makes no call and shows no loader.
        if (items.Count == 0) return;
        var updates = items.Select(i =>
        {
            var update = _mapper.Map<GLBalanceInDto>(i.Dto);
            // The row's rate replaces the one in the DTO, which still holds the last saved value.
            update.FeeRate = i.FeeRate;
            return update;
        }).ToList();

        _loaderAccessor.Loader.Show("");
        try
        {
            if (await _glBalanceService.UpdateAsync(updates))
            {
                // The new rate is copied into the DTO only after the update succeeds. On failure
                // the DTO keeps the old rate while the row shows the new one.
                foreach (var item in items) item.Dto.FeeRate = item.FeeRate;
                _errorHandlerAccessor.ErrorHandler?.ShowSuccessMessage("Values Updated");
            }
        }
        finally
        {
            // Hidden in finally, so an exception from the update call cannot leave the loader
            // showing.
            _loaderAccessor.Loader.Hide();
        }
    }
}
