/*
 * Loads existing inventory positions for a chosen department, officer, security, account and farm,
 * and lets staff type an adjustment for each one. After a preview confirmation, it submits the
 * non-zero adjustments as one batch. Property setters raise PropertyChanged, which the class
 * handles itself: higher selections reset lower ones, and a farm change reloads the rows from the
 * server. The preview dialog gets the rows to show plus a callback, and only that callback
 * submits. The callback then notifies the parent through InventoryUpdated and either closes and
 * resets or reloads for another round. StateHasChanged, AdjustmentPreviewDialog and
 * AutoCompleteRef come from the owning component and are dereferenced without null checks.
 */
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos.InventoryDtos;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.User;
using System.Collections.ObjectModel;
using Telerik.Blazor.Components;
using Telerik.DataSource.Extensions;
using LorvoVel.BlazorWasm.Features.Components.Grids;
using Microsoft.AspNetCore.Components;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace LorvoVel.BlazorWasm.Features.Components.ActualInventory.ViewModels;

public class AdjustActualInventoryViewModel : INotifyPropertyChanged
{
    private readonly FarmService _farmService;
    private readonly SecurityService _securityService;
    private readonly UsersService _usersService;
    private readonly OrgService _orgService;
    private readonly InventoryService _inventoryService;
    private readonly ErrorHandler _errorHandler;
    /// <summary>
    /// Element id that the page scrolls back to after an adjust-and-add-another confirmation.
    /// </summary>
    private const string _scrollToElement = "account";
    private JSHelper _JSHelper;

    private int? _departmentId = null;
    private int _securityId = 0;
    private int _selectedAccount = 0;
    private int _selectedOfficer = 0;
    private int _selectedFarm = 0;
    private int _inventoryLoadVersion = 0;
    private UserOutDto _currentUser = new();

    public bool IsVisible { get; set; } = false;
    public bool IsLoading = false;
    public bool ShowAddAnother { get; set; } = false;
    public event PropertyChangedEventHandler? PropertyChanged;

    public IEnumerable<BankDto> Departments { get; private set; } = new List<BankDto>();

    public ObservableCollection<UserOutDto> Officers { get; private set; } = new ObservableCollection<UserOutDto>();

    /// <summary>
    /// Rows shown in the grid; each carries the loaded quantities plus the user's editable
    /// Adjustment and Description.
    /// </summary>
    public IList<InventoryOutWithAdjustmentDto> InventoryList { get; set; } = new List<InventoryOutWithAdjustmentDto>();

    /// <summary>
    /// Batch sent to AdjustBatchAsync; filled only by GenerateInventoryToConfirm and cleared
    /// whenever the rows reload.
    /// </summary>
    public IList<InventoryAdjustmentDto> InventoryAdjustments { get; set; } = new List<InventoryAdjustmentDto>();

    public NorroLin<InventoryOutWithAdjustmentDto> InventoryListGrid = new();

    public Action? StateHasChanged { get; set; }

    public ModalMode Mode { get; set; } = ModalMode.Add;

    public InventoryAdjustmentConfirmationModal? AdjustmentPreviewDialog { get; set; }

    /// <summary>
    /// Invoked with true after a confirmed submit so the parent can react.
    /// </summary>
    public EventCallback<bool> InventoryUpdated { get; set; } = new();

    public AdjustActualInventoryViewModel(FarmService farmService, SecurityService securityService, InventoryService inventoryService, UsersService usersService,
        OrgService orgService, IErrorHandlerAccessor errorHandlerAccessor, JSHelper JSHelper)
	{
		_farmService = farmService;
        _securityService = securityService;
        _inventoryService = inventoryService;
        _usersService = usersService;
        _orgService = orgService;
        _errorHandler = errorHandlerAccessor.ErrorHandler;
        _JSHelper = JSHelper;
        PropertyChanged += PropertyChangedHandler;
	}

    public Autocomplete? AutoCompleteRef { get; set; }

    public int? DepartmentId
    {
        get
        {
            return _departmentId;
        }
        set
        {
            if (value != _departmentId)
            {
                _departmentId = value;
                OnPropertyChanged(nameof(DepartmentId));
            }
        }
    }

    public int SecurityId
    {
        get
        {
            return _securityId;
        }
        set
        {
            if (value != _securityId)
            {
                _securityId = value;
                OnPropertyChanged(nameof(SecurityId));
            }
        }
    }

    public int SelectedOfficer
    {
        get
        {
            return _selectedOfficer;
        }
        set
        {
            if (value != _selectedOfficer)
            {
                _selectedOfficer = value;
                OnPropertyChanged(nameof(SelectedOfficer));
            }
        }
    }

    public int SelectedAccount
    {
        get
        {
            return _selectedAccount;
        }
        set
        {
            if (value != _selectedAccount)
            {
                _selectedAccount = value;
                OnPropertyChanged(nameof(SelectedAccount));
            }
        }
    }

    public int SelectedFarm
    {
        get
        {
            return _selectedFarm;
        }
        set
        {
            if (value != _selectedFarm)
            {
                _selectedFarm = value;
                OnPropertyChanged(nameof(SelectedFarm));
            }
        }
    }

    public async Task InitializeAsync()
    {
        await Refresh();
    }

    public async Task Refresh()
    {
        IsLoading = true;
        _currentUser = await _usersService.GetCurrentUser();
        var userlist = await _usersService.GetUsersAsync("Manager");
        Officers.Clear();
        Officers.AddRange(userlist);

        var banks = await _orgService.GetBanksAsync();
        Departments = banks ?? Departments;
        IsLoading = false;
        // SetDefaults needs _currentUser, so it runs after the loads.
        SetDefaults();
    }

    public async Task ReadItems(GridReadEventArgs args)
    {
        args.Data = InventoryList;
        args.Total = InventoryList.Count;
    }

    public async Task OnInventoryListChanged()
    {
        // Pending adjustments refer to the old rows, so they are dropped before the grid rebinds
        // and calls ReadItems.
        InventoryAdjustments.Clear();
        await InventoryListGrid.RebindAsync();
    }

    public async Task OnAccountsFilterChanged()
    {
        SelectedAccount = 0;
        AutoCompleteRef!.Value = "";
        await AutoCompleteRef.OnChanged(null);
    }

    public async Task<bool> AdjustInventory()
    {
        // The result is shown only as the success message and handed back; a false result leaves
        // the rows and selections unchanged.
        var result = await _inventoryService.AdjustBatchAsync(InventoryAdjustments);
        if (result)
        {
            _errorHandler.ShowSuccessMessage("Values Updated");
        }
        return result;
    }

    public void SetDefaults()
    {
        // Department is set first because its cascade resets officer and security; the officer is
        // assigned after it so the Manager default survives.
        DepartmentId = _currentUser.Department.Id;
        SecurityId = 0;
        SelectedOfficer = _currentUser.UserGroup.Name == "Manager" ? _currentUser.Id : 0;
        SelectedAccount = 0;
        SelectedFarm = 0;
        InventoryList.Clear();
        // Returning to Add mode makes IsEditable true again.
        Mode = ModalMode.Add;
        IsLoading = false;
    }

    public async Task SetPreDefinedValues(InventoryAddDto dto)
    {
        if (dto is not null)
        {
            // Assigned from the highest level to the lowest, because each assignment triggers a
            // cascade that resets the levels below it. The account must come before the farm, and
            // the farm comes last because its change loads the rows for the full filter.
            DepartmentId = dto.DepartmentId;
            SelectedOfficer = dto.OfficerId;
            SecurityId = dto.SecurityId;
            SelectedAccount = dto.AccountId;
            SelectedFarm = dto.FarmId;
        }
        // Re-renders even when dto is null.
        StateHasChanged!();
    }

    public async void OnAdjustInventory()
    {
        // Emptied first so reopening the preview does not add the same adjustments twice.
        InventoryAdjustments.Clear();

        // Nothing is submitted until the dialog invokes the callback. On confirm, the batch is
        // sent and, if it succeeds, the parent is notified, the modal is hidden and all selections reset.
        AdjustmentPreviewDialog!.Show(GenerateInventoryToConfirm(), async () =>
        {
            if (!await AdjustInventory())
            {
                return;
            }
            await InventoryUpdated.InvokeAsync(true);
            IsVisible = false;
            SetDefaults();
            StateHasChanged!();
        });
    }

    public async Task OnAdjustAndAddAnotherInventory()
    {
        InventoryAdjustments.Clear();
        // Confirming keeps the current selections and scrolls back to the account field. It then
        // reloads the rows so the grid shows the updated quantities with blank adjustments.
        AdjustmentPreviewDialog!.Show(GenerateInventoryToConfirm(), async () =>
        {
            if (!await AdjustInventory())
            {
                return;
            }
            await InventoryUpdated.InvokeAsync(true);
            await _JSHelper.ScrollToElement(_scrollToElement);
            await GetInventories();
            StateHasChanged!();
        });
    }

    /// <summary>
    /// Builds both the server batch and the preview rows in one pass over InventoryList, skipping
    /// rows whose Adjustment is null or 0. For a row with BeginningInventory 120 and Adjustment
    /// -15, the batch gets Adjustment -15 and the preview shows 120, -15 and 105.
    /// </summary>
    private List<InventoryAdjustmentViewModel> GenerateInventoryToConfirm()
    {
        var inventoryToConfirm = new List<InventoryAdjustmentViewModel>();
        foreach (var inventory in InventoryList)
        {
            if ((inventory.Adjustment ?? 0) != 0)
            {
                InventoryAdjustments.Add(new InventoryAdjustmentDto
                {
                    DepartmentId = _departmentId ?? default,
                    AssetId = inventory.Id,
                    Adjustment = inventory.Adjustment ?? 0, //Adjustment is a nullable field but can't be null because the condition above
                    Description = inventory.Description
                });
                inventoryToConfirm.Add(new InventoryAdjustmentViewModel
                {
                    Location = inventory.Location,
                    PreviousInventory = inventory.BeginningInventory,
                    Adjustment = inventory.Adjustment ?? 0,
                    AdjustedInventory = inventory.BeginningInventory + (inventory.Adjustment ?? 0)
                });
            }
        }
        return inventoryToConfirm;
    }

    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null!)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName!));
    }

    private void PropertyChangedHandler(object? sender, PropertyChangedEventArgs args)
    {
        switch (args.PropertyName)
        {
            // Department resets officer and security, and OnAccountsFilterChanged resets the
            // account, which in turn resets the farm.
            case nameof(DepartmentId):
                OnAccountsFilterChanged();
                SelectedOfficer = 0;
                SecurityId = 0;
                break;
            case nameof(SecurityId):
                OnAccountsFilterChanged();
                break;
            case nameof(SelectedOfficer):
                OnAccountsFilterChanged();
                break;
            case nameof(SelectedAccount):
                SelectedFarm = 0;
                break;
            // Any farm change, including a reset to 0, reloads; with an incomplete filter this
            // just empties the grid.
            case nameof(SelectedFarm):
                GetInventories();
                break;
            case nameof(InventoryList):
                OnInventoryListChanged();
                break;
            default:
                break;
        }
    }

    private async Task GetInventories()
    {
        var loadVersion = ++_inventoryLoadVersion;
        InventoryList.Clear();
        // Loads only when account, security and farm are all positive; otherwise the list stays
        // empty.
        if (SelectedAccount > 0 && SecurityId > 0 && SelectedFarm > 0)
        {
            var response = await _inventoryService.GetInventoriesList(SelectedAccount, SecurityId, SelectedFarm);
            if (loadVersion != _inventoryLoadVersion)
            {
                return;
            }

            if (response is not null)
            {
                foreach (var inventory in response)
                { 
                    // Each row is copied with Adjustment null and an empty Description, so earlier
                    // input never carries over.
                    InventoryList.Add(new InventoryOutWithAdjustmentDto
                    {
                        Id = inventory.Id,
                        BeginningInventory = inventory.BeginningInventory,
                        Committed = inventory.Committed,
                        CurrentInventory = inventory.CurrentInventory,
                        Location = inventory.Location,
                        Unpriced = inventory.Unpriced,
                        Settled = inventory.Settled,
                        Adjustment = null,
                        Description = ""
                    });
                }
            }
        }

        // Raised every time, so the handler always clears pending adjustments and rebinds, even
        // when nothing was loaded.
        OnPropertyChanged(nameof(InventoryList));
    }

    /// <summary>
    /// Only Add and Edit modes allow changes; SetDefaults always restores Add.
    /// </summary>
    public bool IsEditable => Mode == ModalMode.Add || Mode == ModalMode.Edit;
}
