/*
 * View model behind the accounts list: it holds the department and officer filters, supplies the
 * grid's read callback and handles row actions from the context menu. The first grid read loads
 * the current user and sets the department to theirs; for users in the Manager group it also sets
 * the officer to the user themselves. Every read then waits for any pending officer-list refresh,
 * adds the department and officer filters to the grid's search request and fills the grid from
 * AccountService.SearchAsync. Setting SelectedDepartment resets the officer and starts a reload of
 * Officers, and keeps that task in _officersUpdate so later reads await it. InitializeAsync loads
 * the department list separately.
 */
using LorvoVel.Shared.Dtos.AccountDtos;
using Microsoft.AspNetCore.Components;
using System.Collections.ObjectModel;
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Utilities;
using Telerik.Blazor.Components;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Queries;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;

namespace LorvoVel.BlazorWasm.Features.Accounts.ViewModels;

public class AccountListViewModel
{
    private readonly UsersService _usersService;
    private readonly AccountService _accountService;
    private readonly NavigationManager _navigationManager;
    private readonly ErrorHandler _errorHandler;
    private readonly OrgService _orgService;
    private int _selectedDepartment;
    /// <summary>
    /// Starts completed so the first await in ReadItems continues at once. Each department change
    /// replaces it with the new reload task.
    /// </summary>
    private Task _officersUpdate = Task.CompletedTask;
    /// <summary>
    /// Null until the first grid read, and used as the sign that the filters have not yet been
    /// initialized.
    /// </summary>
    private UserOutDto? _currentUser;

    public IEnumerable<BankDto> Departments { get; private set; } = new List<BankDto>();
    public ObservableCollection<UserOutDto> Officers { get; private set; } = new ObservableCollection<UserOutDto>();

    public AccountListViewModel(AccountService accountService, NavigationManager navigationManager, IErrorHandlerAccessor errorHandlerAccessor, OrgService orgService, UsersService usersService)
    {
        _usersService = usersService;
        _accountService = accountService ?? throw new ArgumentNullException(nameof(accountService));
        _navigationManager = navigationManager ?? throw new ArgumentNullException(nameof(navigationManager));
        _orgService = orgService ?? throw new ArgumentNullException(nameof(orgService));
        _errorHandler = (errorHandlerAccessor ?? throw new ArgumentNullException(nameof(errorHandlerAccessor))).ErrorHandler;
    }

    /// <summary>
    /// Set by the page. GlobalFilterChanged does nothing while it is null.
    /// </summary>
    public NorroLin<AccountsGridItemViewModel> Grid { get; set; }
    public bool HasActiveFilters { get; set; }
    public Func<GridReadEventArgs, Task> ReadItemsAction => ReadItems;
    public Action GlobalFilterChangedAction => GlobalFilterChanged;
    public Action StateHasChanged { get; set; }
     /// <summary>
     /// Changing the department clears the officer, because the officer list is about to be
     /// reloaded for the new department. A setter cannot await, so the reload task is stored for
     /// ReadItems to await.
     /// </summary>
     public int SelectedDepartment
    {
        get => _selectedDepartment;
        set
        {
            _selectedDepartment = value;
            SelectedOfficer = 0;
            _officersUpdate = UpdateOfficersList();
        }
    }
    public int SelectedOfficer { get; set; }

    public void ClearAllFilters()
    {
        // This already resets SelectedOfficer and starts reloading officers for all departments,
        // because 0 means no department filter.
        SelectedDepartment = 0;
        SelectedOfficer = 0;
        Grid?.ClearAllFilters();
    }

    /// <summary>
    /// async void lets this serve as an Action&lt;object&gt; callback. The account is fetched again
    /// before navigating, and a null result navigates to id 0.
    /// </summary>
    public async void OnItemEditAsync(object? item)
    {
        if (item is not AccountsGridItemViewModel vm) return;
        var account = await _accountService.GetAsync(vm.Dto.Id);
        _navigationManager.NavigateTo($"/account/{account?.Id ?? 0}/edit/details");
    }

    public async void OnItemViewAsync(object? item)
    {
        if (item is not AccountsGridItemViewModel vm) return;
        var account = await _accountService.GetAsync(vm.Dto.Id);
        _navigationManager.NavigateTo($"/account/{account?.Id ?? 0}/edit/review");
    }

    /// <summary>
    /// Farms can only be added once the account is past Draft; a missing or draft account shows an
    /// error instead. Items that are not grid rows are ignored silently.
    /// </summary>
    public async void OnAddFarmAsync(object? item)
    {
        if (item is AccountsGridItemViewModel vm)
        {
            var account = await _accountService.GetAsync(vm.Dto.Id);
            
            if (account is not null && account.AccountCreateState > AccountCreateState.Draft)
            {
                _navigationManager.NavigateTo($"/account/{account.Id}/edit/farms");
            }
            else
            {
                _errorHandler.ShowErrorMessage("Account not created yet. - continue through New Account Wizard to add Farm.");
            }
        }
    }

    private async Task ReadItems(GridReadEventArgs args)
    {
        if (_currentUser == null)
            await InitializeGlobalFilters();
        // Waits for the officer reload started by the latest department change, including the one
        // started in InitializeGlobalFilters, so the grid reads after Officers is current.
        await _officersUpdate;

        var searchRequest = args.Request.ToSearchRequest();
        AppendGlobalFilters(searchRequest);
        // This is computed after AppendGlobalFilters, so the global filters count too: with only a
        // department selected, HasActiveFilters is true.
        HasActiveFilters = searchRequest.Filters is not null && searchRequest.Filters.Any();
        var result = await _accountService.SearchAsync(searchRequest);
        if (result is not null)
        {
            var items = result.Items.Select(dto => new AccountsGridItemViewModel(dto));
            args.Data = items;
            args.Total = result.TotalItemCount;
        }
        else
        {
            args.Data = new List<AccountsGridItemViewModel>();
            args.Total = 0;
        }
        // Called after every read, including empty or failed searches, so the page re-renders
        // either way.
        StateHasChanged?.Invoke();
    }

    private async Task InitializeGlobalFilters()
    {
        _currentUser = await _usersService.GetCurrentUser();
        // The setter starts the officer reload, and awaiting it here means Officers is already
        // filled when SelectedOfficer is set.
        SelectedDepartment = _currentUser.Department.Id;
        await _officersUpdate;

        if (_currentUser.UserGroup.Name == "Manager")
            SelectedOfficer = _currentUser.Id;
    }

    public async Task InitializeAsync()
    {
        var banks = await _orgService.GetBanksAsync();
        Departments = banks ?? Departments;
    }

    /// <summary>
    /// A value of 0 means all and adds no filter. For example, department 3 with officer 0 adds
    /// only DepartmentId eq 3. If request.Filters is null, the ?. drops both filters without error.
    /// </summary>
    private void AppendGlobalFilters(SearchRequest request)
    {
        if (request is null) throw new ArgumentNullException(nameof(request));

        if(SelectedDepartment != 0)
        {
            request.Filters?.Add(new QueryFilter("DepartmentId", "eq", SelectedDepartment));
        }

        if (SelectedOfficer != 0)
        {
            request.Filters?.Add(new QueryFilter("AccountOfficer.Id", "eq", SelectedOfficer));
        }
    }

    /// <summary>
    /// A department of 0 means every department, so the overload without a department is used.
    /// Users are limited to the Manager group in both cases.
    /// </summary>
    private async Task UpdateOfficersList()
    {
        IEnumerable<UserOutDto>? users;

        if (SelectedDepartment == 0)
            users = await _usersService.GetUsersAsync("Manager");
        else
            users = await _usersService.GetUsersAsync(SelectedDepartment, "Manager");

        Officers.Clear();
        Officers.AddRange(users);
    }

    /// <summary>
    /// Resets to page 1 so a narrower filter does not leave the grid past its last page.
    /// RebindAsync is not awaited, so this returns before the reload finishes.
    /// </summary>
    private void GlobalFilterChanged()
    {
        if (Grid is not null)
        {
            Grid.CurrentPage = 1;
            Grid.RebindAsync();
        }
    }
}
