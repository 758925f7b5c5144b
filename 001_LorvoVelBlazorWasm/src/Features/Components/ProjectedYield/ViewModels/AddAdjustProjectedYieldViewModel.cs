/*
 * Holds the state behind the add/adjust projected yield screen: the department, officer, account
 * and security selections, and the grid rows of farms with their projections. Each selection
 * setter raises PropertyChanged, and PropertyChangedHandler turns that into cascading resets or a
 * reload through SearchProjectionAndFarms. Refresh must run first, because it loads the current
 * user, departments and officers and seeds the officer and department choices. Saving goes through
 * ConfirmExceedTotalTillableAcres, which may ask for confirmation before AddAdjustProjectedYields
 * sends only the rows that differ from those loaded. After a successful save the screen either
 * reloads for another entry or is hidden and reset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using AutoMapper;
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Dtos.InventoryDtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Dtos.YieldProjections;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Telerik.Blazor.Components;
using Telerik.DataSource.Extensions;

namespace LorvoVel.BlazorWasm.Features.Components.ProjectedYield.ViewModels;

public class AddAdjustProjectedYieldViewModel : INotifyPropertyChanged
{
    private readonly FarmService _farmService;
    private readonly YieldProjectionService _yieldProjectionService;
    private readonly OrgService _orgService;
    private readonly SecurityService _securityService;
    private readonly UsersService _usersService;
    private readonly AccountService _accountService;
    private readonly ErrorHandler _errorHandler;
    private readonly IMapper _mapper;

    private int? _departmentId;
    private int _securityId;
    private int _selectedOfficer;
    private int _selectedAccount;
    private int _searchVersion;
    private UserOutDto _currentUser;
    /// <summary>
    /// Element id that the page scrolls to after a successful save with addAnother set.
    /// </summary>
    private const string _scrollToElement = "account";
    private JSHelper _JSHelper;
    /// <summary>
    /// Set true while Refresh awaits its service calls; cleared at the end of Refresh and by
    /// SetDefaults.
    /// </summary>
    public bool IsLoading;
    public bool IsVisible { get; set; }
    /// <summary>
    /// Copied into every saved DTO, and when true it makes saving wait for a confirmation. Refresh
    /// and SetDefaults reset it to false.
    /// </summary>
    public bool IsTillableAcresOverridden { get; set; }

    public event PropertyChangedEventHandler PropertyChanged;
    public EventCallback<bool> Updated { get; set; }
    public Autocomplete AutoCompleteRef { get; set; }
    public ConfirmationDialog ConfirmationDialog { get; set; }
    public ModalMode Mode { get; set; } = ModalMode.Add;
    public NorroLin<YieldProjectionViewModel> YieldProjectionsGrid;
    public IEnumerable<BankDto> Departments { get; private set; } = new List<BankDto>();
    public ObservableCollection<UserOutDto> Officers { get; private set; } = new();
    public ObservableCollection<AccountOutDto> Accounts { get; private set; } = new();
    /// <summary>
    /// Rows shown in the grid, filled by SearchProjectionAndFarms; CurrentYieldProjections keeps
    /// the rows that already had an Id when loaded, as the baseline for the save.
    /// </summary>
    public IList<YieldProjectionViewModel> YieldProjections { get; set; } = new List<YieldProjectionViewModel>();
    public IList<YieldProjectionViewModel> CurrentYieldProjections { get; set; } = new List<YieldProjectionViewModel>();

    public AddAdjustProjectedYieldViewModel(
        FarmService farmService,
        YieldProjectionService yieldProjectionService,
        OrgService orgService,
        SecurityService securityService,
        UsersService usersService,
        AccountService accountService,
        IErrorHandlerAccessor errorHandlerAccessor,
        IMapper mapper,
        JSHelper JSHelper)
    {
        _farmService = farmService;
        _yieldProjectionService = yieldProjectionService;
        _orgService = orgService;
        _securityService = securityService;
        _usersService = usersService;
        _accountService = accountService;
        _errorHandler = errorHandlerAccessor.ErrorHandler;
        _mapper = mapper;
        _JSHelper = JSHelper;
        // Subscribing to its own event lets every setter below drive the cascade in
        // PropertyChangedHandler.
        PropertyChanged += PropertyChangedHandler;
    }

    public EditContext EditContext { get; protected set; }
    public bool AddAdjustEnabled { get; set; }

    public int? DepartmentId
    {
        get => _departmentId;
        set
        {
            // Returning early on an unchanged value keeps PropertyChanged from firing, so
            // dependent selections are not cleared and rows are not reloaded for nothing.
            if (value == _departmentId)
            {
                return;
            }

            _departmentId = value;
            OnPropertyChanged();
        }
    }

    public int SecurityId
    {
        get => _securityId;
        set
        {
            if (value == _securityId)
            {
                return;
            }

            _securityId = value;
            OnPropertyChanged();
        }
    }

    public int SelectedOfficer
    {
        get => _selectedOfficer;
        set
        {
            if (value == _selectedOfficer)
            {
                return;
            }

            _selectedOfficer = value;
            OnPropertyChanged();
        }
    }

    public int SelectedAccount
    {
        get => _selectedAccount;
        set
        {
            if (value == _selectedAccount)
            {
                return;
            }

            _selectedAccount = value;
            OnPropertyChanged();
        }
    }

    public async Task InitializeAsync()
    {
        await Refresh();
    }

    public void RefreshContext()
    {
        // The EditContext wraps the view model itself and is rebuilt on each Refresh, so
        // validation state from an earlier use is dropped.
        EditContext = new EditContext(this);
    }

    public async Task Refresh()
    {
        IsLoading = true;
        IsTillableAcresOverridden = false;
        _currentUser = await _usersService.GetCurrentUser();

        RefreshContext();

        var departments = await _orgService.GetBanksAsync();
        // A null result keeps the previous list, which starts out empty, instead of setting
        // Departments to null.
        Departments = departments ?? Departments;

        var officers = await _usersService.GetUsersAsync("Manager");
        Officers.Clear();
        Officers.AddRange(officers);
        // Managers start with themselves as the officer, and anyone else starts with 0. A change
        // here fires the handler, which clears SelectedAccount.
        SelectedOfficer = _currentUser.UserGroup.Name == "Manager" ? _currentUser.Id : 0;

        // A change of department resets SelectedAccount and SecurityId to 0, so the screen starts
        // with no rows loaded.
        DepartmentId = _currentUser.Department.Id;

        IsLoading = false;
    }

    public async Task ReadItems(GridReadEventArgs args)
    {
        // The grid receives the whole list unpaged, and Total is its count.
        args.Data = YieldProjections;
        args.Total = YieldProjections.Count;
        // The add/adjust actions are enabled only while at least one row is loaded.
        AddAdjustEnabled = YieldProjections.Any();
        OnPropertyChanged(nameof(AddAdjustEnabled));
    }

    public async Task AddAdjustProjectedYieldsAndClose()
    {
        await ConfirmExceedTotalTillableAcres(false);
    }

    public async Task AddAdjustProjectedYieldsAndAddAnother()
    {
        await ConfirmExceedTotalTillableAcres(true);
    }

    private async Task ConfirmExceedTotalTillableAcres(bool addAnother = false)
    {
        // With the override on, the save runs only inside the Continue callback, so Cancel leaves
        // the rows and the server untouched.
        if (IsTillableAcresOverridden)
        {
            ConfirmationDialog.Show(
                "Tillable Acres Override.",
                "The Tillable Acres Override is checked. This will allow Projected Yield Acres to exceed the Total Tillable Acres. Are you sure you want to continue?",
                async () => { await AddAdjustProjectedYields(addAnother); },
                "Continue",
                "Cancel");
        }
        else
        {
            await AddAdjustProjectedYields(addAnother);
        }
    }

    private async Task AddAdjustProjectedYields(bool addAnother)
    {
        var yieldsToUpdate = new List<YieldProjectionCreateDto>();

        foreach (var item in YieldProjections)
        {
            var newProjection = new YieldProjectionCreateDto
            {
                AccountId = item.AccountId,
                FarmId = item.FarmId,
                Acres = item.Acres,
                EstimatedYield = item.EstimatedYield,
                OwnerPercent = item.OwnerPercent,
                SecurityId = item.SecurityId,
                IsTillableAcresOverridden = IsTillableAcresOverridden
            };

            // Rows with Id 0 have no saved projection yet, so their DTO keeps its default Id.
            if (item.Id != 0)
            {
                newProjection.Id = item.Id;
            }

            // A row is queued only when no baseline entry reports Equals with its DTO, which
            // leaves unchanged existing projections out. The service is still called when nothing
            // differs, with an empty list.
            if (!CurrentYieldProjections.ToList().Exists(current => current.Equals(newProjection)))
            {
                yieldsToUpdate.Add(newProjection);
            }
        }

        // Everything after the call runs only on a true result; on false the screen stays open
        // with its rows as they were.
        if (await _yieldProjectionService.AddAdjustYieldProjections(yieldsToUpdate))
        {
            _errorHandler.ShowSuccessMessage("Values Updated");
            await Updated.InvokeAsync(true);
            if (addAnother)
            {
                // Reloading replaces both lists with server data, so the new baseline includes the
                // rows just saved.
                await SearchProjectionAndFarms();
                await _JSHelper.ScrollToElement(_scrollToElement);
            }
            else
            {
                // Closing also resets the selections and rows through SetDefaults.
                VisibleChanged(false);
            }
        }
    }


    public async Task OnYieldProjectionFiltersChanged()
    {
        await SearchProjectionAndFarms();
    }

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private async void PropertyChangedHandler(object sender, PropertyChangedEventArgs args)
    {
        switch (args.PropertyName)
        {
            case nameof(DepartmentId):
                // Each reset that actually changes a value raises its own event, and the account
                // and security resets then trigger a reload. With a filter at 0, that reload only
                // empties the grid.
                SelectedAccount = 0;
                SecurityId = 0;
                break;
            case nameof(SelectedOfficer):
                SelectedAccount = 0;
                break;
            case nameof(SelectedAccount):
            case nameof(SecurityId):
                // Any change of account or security reloads the rows for the new pair.
                await OnYieldProjectionFiltersChanged();
                break;
        }
    }

    public async Task SetDefaults()
    {
        IsLoading = false;
        IsTillableAcresOverridden = false;
        SecurityId = 0;
        SelectedAccount = 0;
        // AutoCompleteRef is dereferenced here, so it must be assigned before SetDefaults runs.
        AutoCompleteRef.Value = "";
        await AutoCompleteRef.OnChanged(null);
        YieldProjections = new List<YieldProjectionViewModel>();
    }

    public async Task SetPreDefinedValues(InventoryAddDto dto)
    {
        if (dto != null)
        {
            // The order matters: the department change clears account and security, and the
            // officer change clears the account, so both are assigned again afterwards. For
            // example, with dto.AccountId 12, SelectedAccount is 12 at the end. A null dto changes
            // nothing.
            DepartmentId = dto.DepartmentId;
            SecurityId = dto.SecurityId;
            SelectedOfficer = dto.OfficerId;
            SelectedAccount = dto.AccountId;
        }
    }

    public bool IsEditable
    {
        get => Mode is ModalMode.Add or ModalMode.Edit;
    }

    private async Task SearchProjectionAndFarms()
    {
        // Clearing comes first, so with either filter at 0 the grid ends up empty. For example,
        // SecurityId 5 and SelectedAccount 0 make no service call and rebind an empty grid.
        var version = ++_searchVersion;
        ClearProjections();

        if (SecurityId != 0 && SelectedAccount != 0)
        {
            var farmsWithProjection = await _yieldProjectionService.GetFarmsWithYields(SelectedAccount, SecurityId);
            if (version != _searchVersion)
            {
                return;
            }

            YieldProjections = _mapper.Map<List<YieldProjectionViewModel>>(farmsWithProjection);
            
            // Rows with a nonzero Id already have a saved projection and form the baseline for the
            // next save (mapped again: the grid edits the shown rows in place).
            CurrentYieldProjections = _mapper.Map<List<YieldProjectionViewModel>>(farmsWithProjection).Where(x => x.Id != 0).ToList();
        }


        // Skipped while YieldProjectionsGrid is null.
        YieldProjectionsGrid?.Rebind();
    }

    private void ClearProjections()
    {
        // Clears the current list objects in place, before any new lists are mapped.
        YieldProjections.Clear();
        CurrentYieldProjections.Clear();
    }

    public async Task VisibleChanged(bool visible)
    {
        // Hiding resets the selections and rows before the flag changes, while showing changes
        // only the flag.
        if (visible == false)
        {
            await SetDefaults();
        }

        IsVisible = visible;
    }
}
