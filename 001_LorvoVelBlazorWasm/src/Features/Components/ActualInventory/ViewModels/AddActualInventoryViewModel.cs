/*
 * Collects new inventory rows in memory for one department, officer, security, account and farm,
 * and sends them to the server as a single batch. Each property setter raises PropertyChanged, and
 * the class handles that event itself. A change clears every lower-level selection and the pending
 * rows, so rows never mix different filters. Every change to the row list ends in a grid rebind,
 * and the rebind calls ReadItems to hand the grid the current list. Refresh loads the lookups,
 * managers, departments and current user, then calls SetDefaults to seed the selections, so it
 * must run before the selectors are used.
 */
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Shared.Components.ContextMenu;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.User;
using System.Collections.ObjectModel;
using System.ComponentModel;
using LorvoVel.Shared.Dtos.InventoryDtos;
using LorvoVel.BlazorWasm.Features.Components.Grids;
using Telerik.Blazor.Components;
using Telerik.DataSource.Extensions;
using System.Runtime.CompilerServices;

namespace LorvoVel.BlazorWasm.Features.Components.ActualInventory.ViewModels;

public class AddActualInventoryViewModel : INotifyPropertyChanged
{
    private readonly UsersService _usersService;
    private readonly OrgService _orgService;
    private readonly LookupService _lookupService;
    private readonly InventoryService _inventoryService;
    private readonly ErrorHandler _errorHadndler;
    private int? _departmentId = null;
    private int _securityId = 0;
    private int _selectedOfficer = 0;
    private int _selectedAccount = 0;
    private int _selectedFarm = 0;
    /// <summary>
    /// Filled by Refresh; SetDefaults reads its department, group and id, so it must be loaded
    /// first.
    /// </summary>
    private UserOutDto _currentUser = new();

    public IEnumerable<BankDto> Departments { get; private set; } = new List<BankDto>();
    public ObservableCollection<UserOutDto> Officers { get; private set; } = new ObservableCollection<UserOutDto>();
    public IEnumerable<LookupDto> VendorTypes { get; private set; } = new List<LookupDto>();
    public IList<InventoryInDto> InventoryList { get; set; } = new List<InventoryInDto>();
    /// <summary>
    /// Grid reference; rebinding it makes the grid call ReadItems again.
    /// </summary>
    public NorroLin<InventoryInDto> InventoryListGrid = new();

    public event PropertyChangedEventHandler? PropertyChanged;

    public AddActualInventoryViewModel(UsersService usersService, OrgService orgService, LookupService lookupService, InventoryService inventoryService, IErrorHandlerAccessor errorHandlerAccessor)
	{
        _usersService = usersService;
        _orgService = orgService;
        _lookupService = lookupService;
        _inventoryService = inventoryService;
        _errorHadndler = errorHandlerAccessor.ErrorHandler;
        // Subscribing to its own event makes every property setter a trigger for the cascade in
        // PropertyChangedHandler.
        PropertyChanged += PropertyChangedHandler;
    }

    public List<ContextMenuItem> ContextMenuActions { get; set; }
    public Autocomplete? AutoCompleteRef { get; set; }

    public bool IsLoading { get; set; } = false;

    public bool AddEnabled { get; set; } = false;

    public int? DepartmentId 
    {
        get 
        { 
            return _departmentId; 
        }
        set 
        {
            // The setters raise the event only on a real change, which stops the cascade from
            // looping when a reset assigns the value already held.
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
        // The Delete entry passes the clicked row to OnDeleteInventory.
        ContextMenuActions = new List<ContextMenuItem>()
        {
            new ContextMenuItem()
            {
                Text = "Delete",
                Action = new Action<object>(OnDeleteInventory)
            }
        };
        await Refresh();
    }

    public async Task Refresh() 
    {
        IsLoading = true;
        var lookupsDto = await _lookupService.GetLookupsAsync();
        VendorTypes = lookupsDto.VendorTypes;

        _currentUser = await _usersService.GetCurrentUser();
        var userlist = await _usersService.GetUsersAsync("Manager");
        Officers.Clear();
        Officers.AddRange(userlist);

        var banks = await _orgService.GetBanksAsync();
        // A null result keeps the departments loaded before.
        Departments = banks ?? Departments;
        IsLoading = false;
        // Runs last because it reads _currentUser, loaded above.
        SetDefaults();
    }

    public async Task ReadItems(GridReadEventArgs args)
    {
        args.Data = InventoryList;
        args.Total = InventoryList.Count;

        // Saving is allowed only when at least one row is pending; this is re-evaluated on each
        // grid read, which follows every add, delete or clear.
        AddEnabled = InventoryList.Any();
        OnPropertyChanged(nameof(AddEnabled));
    }

    public async Task OnAddNewInventory() 
    {
        // The new row takes the current farm, security and department; a null department becomes
        // 0.
        InventoryList.Add(new InventoryInDto 
        { 
            FarmId = SelectedFarm,
            SecurityId = SecurityId,
            DepartmentId = _departmentId ?? default,
        });
        // Routed through the handler to rebind the grid, which then shows the new row.
        OnPropertyChanged(nameof(InventoryList));
    }

    public void OnDeleteInventory(object currentInventory)
    {
        // Removal matches the object passed in; an object not found leaves the list unchanged.
        InventoryList.Remove(currentInventory as InventoryInDto);
        OnPropertyChanged(nameof(InventoryList));
    }

    public async Task OnInventoryListChanged()
    {
        InventoryListGrid.Rebind();
    }

    public async Task OnAddInventory() 
    {
        // Sends every pending row in one call; the list stays as it is after success, and nothing
        // is shown when the result is false.
        var result = await _inventoryService.CreateBatchAsync(InventoryList);
        if(result)
        {
            _errorHadndler.ShowSuccessMessage("Values Updated");
        }
    }

    public async Task OnAccountsFilterChanged()
    {
        SelectedAccount = default;
        // AutoCompleteRef must be assigned by the component before any selection changes, because
        // the cascade calls this method and dereferences it without a check; clearing its text and
        // calling OnChanged resets the account search box.
        AutoCompleteRef!.Value = "";
        AutoCompleteRef.OnChanged(null);
    }

    public void SetDefaults()
    {
        // Department is set first because its change cascades and resets officer, security,
        // account and farm. The officer is assigned afterwards so that reset does not wipe it. For
        // example, a current user in the Manager group with Id 7 ends with SelectedOfficer 7, and
        // anyone else ends with 0.
        DepartmentId = _currentUser.Department.Id;
        SecurityId = default;
        SelectedOfficer = _currentUser.UserGroup.Name == "Manager" ? _currentUser.Id : default;
        SelectedAccount = default;
        SelectedFarm = default;
        InventoryList.Clear();
        IsLoading = false;
    }

    public async Task ClearInventory()
    {   
        InventoryList.Clear();
        await OnInventoryListChanged();
    }


    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null!)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName!));
    }

    private void PropertyChangedHandler(object? sender, PropertyChangedEventArgs args)
    {
        switch (args.PropertyName)
        {
            // Each case clears everything below the changed selection, in the order department,
            // security, officer, account, farm. For example, changing DepartmentId from 3 to 5
            // resets the account through OnAccountsFilterChanged. It then sets officer, security,
            // account and farm to 0 and empties the pending rows.
            case nameof(DepartmentId):
                OnAccountsFilterChanged();
                SelectedOfficer = 0;
                SecurityId = 0;
                SelectedAccount = 0;
                SelectedFarm = 0;
                InventoryList.Clear();
                OnInventoryListChanged();
                break;
            case nameof(SecurityId):
                OnAccountsFilterChanged();
                SelectedAccount = 0;
                SelectedFarm = 0;
                InventoryList.Clear();
                OnInventoryListChanged();
                break;
            case nameof(SelectedOfficer):
                OnAccountsFilterChanged();
                SelectedFarm = 0;
                InventoryList.Clear();
                OnInventoryListChanged();
                break;
            // An account change keeps department, security and officer but drops the farm and the
            // rows, then rebinds so the grid empties.
            case nameof(SelectedAccount):
                SelectedFarm = 0;
                InventoryList.Clear();
                OnInventoryListChanged();
                break;
            case nameof(InventoryList):
                OnInventoryListChanged();
                break;
            default:
                break;
        }
    }
}
