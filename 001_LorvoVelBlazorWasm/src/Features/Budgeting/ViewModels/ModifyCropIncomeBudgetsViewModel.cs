/*
 * Lets staff pick an office, officer, account, farm and year, then edit the owner share and owner
 * price of crop income rows in a grid, keeping those edits across grid reloads until they are
 * saved. Every property setter raises PropertyChanged, and the class handles its own event to
 * cascade changes: a new office or officer resets AccountId, a new account clears SelectedFarm,
 * and each of these rebinds the grid. The grid pulls rows through ReadItemsAction, which fetches
 * only when account, farm and year are all set and overlays pending edits. OnItemEdit records
 * edits, and UpdateAsync sends them all in one call.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.Budgeting;
using LorvoVel.Shared.Dtos.User;
using Telerik.Blazor.Components;
using Telerik.DataSource.Extensions;

namespace LorvoVel.BlazorWasm.Features.Budgeting.ViewModels;

public class ModifyCropIncomeBudgetsViewModel : INotifyPropertyChanged
{
    private int? _departmentId;
    private int? _officerId;
    private int? _budgetYear;
    private int _accountId;
    private int? _farm;
    private readonly OrgService _orgService;
    private readonly UsersService _usersService;
    private readonly ProcessingDateService _processingDateService;
    private readonly BudgetingService _budgetingService;
    /// <summary>
    /// Holds pending edits keyed by (farm, security), storing the last share and price entered. A
    /// second edit of the same row overwrites the first. Changing farm does not clear this
    /// dictionary, so edits from several farms can be pending together and are saved together.
    /// </summary>
    private Dictionary<(int farmId, int securityId), (decimal ownerShare, decimal ownerPrice)> _changedItems = new();

    public IEnumerable<BankDto> Departments { get; private set; } = new List<BankDto>();
    public ObservableCollection<UserOutDto> Officers { get; private set; } = new();

    public ModifyCropIncomeBudgetsViewModel(OrgService orgService, UsersService usersService,
        ProcessingDateService processingDateService,
        BudgetingService budgetingService)
    {
        _orgService = orgService;
        _usersService = usersService;
        _processingDateService = processingDateService;
        _budgetingService = budgetingService;
        Departments = new List<BankDto>();
        PropertyChanged += PropertyChangedHandler;
    }

    [Annotations.NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public ConfirmationDialog? ConfirmationDialog { get; set; }

    public int? DepartmentId
    {
        get => _departmentId;
        set
        {
            if (_departmentId != value)
            {
                _departmentId = value;
                OnPropertyChanged();
            }
        }
    }

    public int? OfficerId
    {
        get => _officerId;
        set
        {
            if (_officerId != value)
            {
                _officerId = value;
                OnPropertyChanged();
            }
        }
    }

    public int? BudgetYear
    {
        get => _budgetYear;
        set
        {
            if (_budgetYear != value)
            {
                _budgetYear = value;
                OnPropertyChanged();
            }
        }
    }

    public int AccountId
    {
        get => _accountId;
        set
        {
            if (_accountId != value)
            {
                _accountId = value;
                OnPropertyChanged();
            }
        }
    }

    public int? SelectedFarm
    {
        get => _farm;
        set
        {
            if (_farm != value)
            {
                _farm = value;
                OnPropertyChanged();
            }
        }
    }

    public int MinYear => 1900;
    public int MaxYear => 2200;

    /// <summary>
    /// True once any edit is pending, so the page can enable saving.
    /// </summary>
    public bool UpdateEnable => _changedItems.Any();

    public Func<GridReadEventArgs, Task> ReadItemsAction => ReadItems;
    /// <summary>
    /// Assigned by the page through a component reference, so it can still be null when the handler
    /// first fires; RefreshGrid checks for that.
    /// </summary>
    public NorroLin<CropIncomeInfoOutDto> BudgetItems { get; set; } = default!;
    
    public async Task LoadAsync()
    {
        // If the service returns null, the previous list (initially empty) is kept.
        Departments = await _orgService.GetBanksAsync() ?? Departments;

        var currentUser = await _usersService.GetCurrentUser();

        // Writing backing fields instead of properties skips PropertyChangedHandler, so loading
        // does not reset AccountId or trigger rebinds.
        _departmentId = currentUser.DepartmentId;

        await LoadOfficersAsync();

        if (currentUser.DepartmentId == DepartmentId && currentUser.UserGroup.Name == "Manager")
        {
            _officerId = currentUser.Id;
        }

        var processingDate = await _processingDateService.GetProcessingDateAsync();

        // The budget year defaults to the year after processing; for example, a processing date in
        // 2023 gives 2024.
        _budgetYear = processingDate.Current.Year + 1;
    }

    /// <summary>
    /// Restores a given selection, with fallbacks for null values: the office falls back to the
    /// user's own, and the officer falls back to the user when they are a Manager. The account
    /// becomes 0, and the farm and year stay null, which leaves the grid empty.
    /// </summary>
    public async Task LoadAsync(int? departmentId, int? officerId, int? accountId, int? farmId, int? budgetYear)
    {
        Departments = await _orgService.GetBanksAsync() ?? Departments;

        var currentUser = await _usersService.GetCurrentUser();

        _departmentId = departmentId ?? currentUser.DepartmentId;
        
        await LoadOfficersAsync();

        if (officerId.HasValue)
        {
            _officerId = officerId;
        }
        else if (currentUser.DepartmentId == DepartmentId && currentUser.UserGroup.Name == "Manager")
        {
            _officerId = currentUser.Id;
        }

        _budgetYear = budgetYear;
        _accountId = accountId.GetValueOrDefault();
        _farm = farmId;
        
        // Fields were set directly, so the grid is rebound once here. The "LoadAsync" notification
        // lets the page re-render and matches no case in the handler.
        await RefreshGrid();

        OnPropertyChanged($"{nameof(LoadAsync)}");
    }

    public async Task ReadItems(GridReadEventArgs args)
	{
        List<CropIncomeInfoOutDto> result;
        // With no account (0), farm or year chosen, the grid gets an empty list and the service is
        // not called.
        if (AccountId != 0 && SelectedFarm != null && BudgetYear != null)
        {
            result = await _budgetingService.GetCropIncomeBudgetInfo(AccountId, SelectedFarm.Value, BudgetYear.Value);
            foreach (var x  in result)
            {
                // Reapplies unsaved values so that paging or rebinding does not show the stored
                // values in place of the user's edits.
                if(_changedItems.TryGetValue((_farm.Value, x.SecurityId), out var existing))
                {
                    x.OwnerShare = existing.ownerShare;
                    x.OwnerPrice = existing.ownerPrice;
                }
            }
        }
        else
        {
            result = new List<CropIncomeInfoOutDto>();
        }

        args.Data = result;
        // The whole list is handed over and the grid pages it itself, so Total is the full row
        // count.
        args.Total = result.Count;
    }

    /// <summary>
    /// Clears selection and pending edits through fields, so no notification or rebind happens.
    /// SelectedFarm becomes 0 rather than null, and ReadItems still returns nothing because
    /// AccountId is 0.
    /// </summary>
    public void Reset()
    {
        _departmentId = default;
        _officerId = default;
        _budgetYear = default;
        _accountId = 0;
        _farm = 0;
        _changedItems.Clear();
    }

    /// <summary>
    /// A farm must be selected, since the key uses _farm.Value. The "OnItemEdit" notification lets
    /// the page refresh UpdateEnable.
    /// </summary>
    public void OnItemEdit(GridCommandEventArgs args)
    {
        var model = (CropIncomeInfoOutDto) args.Item;
        _changedItems[(_farm.Value, model.SecurityId)] = (model.OwnerShare, model.OwnerPrice);
        
        OnPropertyChanged($"{nameof(OnItemEdit)}");
    }

    public async Task UpdateAsync()
    {
        if (_changedItems.Any())
        {
            // Each pending entry becomes one DTO. The farm comes from its key, while BudgetYear
            // and AccountId are the current ones for all rows, so BudgetYear must be set.
            var models = _changedItems.Select(x =>
                new UpdateCropIncomeBudgetDto()
                {
                    BudgetYear = BudgetYear!.Value,
                    AccountId = AccountId,
                    FarmId = x.Key.farmId,
                    OwnerShare = x.Value.ownerShare,
                    OwnerPrice = x.Value.ownerPrice,
                    SecurityId = x.Key.securityId
                }).ToList();
            await _budgetingService.UpdateCropIncome(models);
        }
    }
    
    /// <summary>
    /// Runs the cascade; returned tasks are discarded, so each refresh starts without being
    /// awaited. For example, changing officer sets AccountId to 0; if it was nonzero, that raises
    /// AccountId, which clears SelectedFarm and rebinds again.
    /// </summary>
    private void PropertyChangedHandler(object? sender, PropertyChangedEventArgs args)
    {
        switch (args.PropertyName)
        {
            case (nameof(DepartmentId)):
                AccountId = 0;
                _ = RefreshGrid();
                break;
            case (nameof(OfficerId)):
                AccountId = 0;
                _ = RefreshGrid();
                break;
            case (nameof(AccountId)):
                _changedItems.Clear();
                _ = AccountUpdated();
                break;
            case (nameof(SelectedFarm)):
                _ = RefreshGrid();
                break;
            case (nameof(BudgetYear)):
                _changedItems.Clear();
                _ = RefreshGrid();
                break;
        }
    }
    
    private async Task AccountUpdated()
    {
        // Going through the property raises SelectedFarm and so rebinds the grid, unless the farm
        // was already null.
        SelectedFarm = null;
    }

    private async Task LoadOfficersAsync()
    {
        var usersList = await _usersService.GetUsersAsync("Manager");

        Officers.Clear();
        Officers.AddRange(usersList);
    }

    private async Task RefreshGrid()
    {
        if (BudgetItems != null)
        {
            // Returning to page 1 keeps new data from opening at a stale page index.
            BudgetItems.CurrentPage = 1;
            await BudgetItems.RebindAsync();
        }
    }
}
