/*
 * View model behind the taxable acreage list page. The grid's read handler, ReadItems, loads the
 * current user on its first call to set the department and officer filters, adds those selections
 * to the search request, queries the service and rebuilds the states filter list. Changing the
 * department resets the officer and reloads the officer list. Add and edit forms are built fresh
 * on each click and close through CloseForm, and deletes rebind the grid after confirmation. The
 * page must assign Grid, StateHasChanged and DeleteConfirmationDialog before these members run.
 */
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.TaxableAcreages;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.TaxableAcreageDtos;
using System.Collections.ObjectModel;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Queries;
using Telerik.Blazor.Components;
using Telerik.DataSource.Extensions;

namespace LorvoVel.BlazorWasm.Features.TaxableAcreages.ViewModels;

public class TaxableAcreageListViewModel
{
    private readonly TaxableAcreageService _taxableAcreageService;
    private readonly NamedPartyService _namedPartyService;
    /// <summary>
    /// Stays null until the first grid read, and ReadItems uses that to run InitializeGlobalFilters
    /// only once.
    /// </summary>
    private UserOutDto? _currentUser;

    public IEnumerable<BankDto> Departments { get; private set; } = new List<BankDto>();

    public ObservableCollection<UserOutDto> Officers { get; private set; } = new ();
    private readonly AccountService _accountService;
    private readonly LookupService _lookupService;
    private readonly FarmService _farmService;
    private readonly OrgService _orgService;
    private readonly UsersService _usersService;

    public TaxableAcreageListViewModel(TaxableAcreageService taxableAcreageService, NamedPartyService namedPartyService, AccountService accountService, LookupService lookupService, FarmService farmService, OrgService orgService, UsersService usersService)
    {
        _taxableAcreageService = taxableAcreageService;
        _namedPartyService = namedPartyService;
        _accountService = accountService;
        _lookupService = lookupService;
        _farmService = farmService;
        _orgService = orgService;
        _usersService = usersService;
        // Gives the page a delegate to bind as the grid's read handler.
        ReadItemsAction = ReadItems;
        StatesFilter = new ObservableCollection<StatesFilterListItem>();
    }

    public NorroLin<TaxableAcreageGridItemViewModel> Grid { get; set; } = null!;
    public bool HasActiveFilters { get; set; }
    public TaxableAcreageAddOrEditViewModel TaxableAcreageAddOrEdit { get; set; } = null!;
    public ICollection<LookupDto> States { get; set; } = null!;
    public ObservableCollection<StatesFilterListItem> StatesFilter { get; set; }
    public bool IsAddEditFormVisible { get; set; }

    public Action StateHasChanged { get; set; } = null!;
    public ConfirmationDialog DeleteConfirmationDialog { get; set; } = null!;
    public Func<GridReadEventArgs, Task> ReadItemsAction { get; set; }
    public int SelectedDepartment
    {
        get => _selectedDepartment;
        // The setter has side effects: it clears the officer selection and starts an officer
        // reload that is not awaited.
        set 
        {
            _selectedDepartment = value;
            SelectedOfficer = 0;
            // If the reload fails, the exception is only written to the error console. A result
            // that arrives after the department has changed again is dropped inside
            // UpdateOfficersList.
            _ = UpdateOfficersList().ContinueWith(t => Console.Error.WriteLine(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }
    }
    public int SelectedOfficer { get; set; }
    public Action GlobalFilterChangedAction => GlobalFilterChanged;

    private int _selectedDepartment = 0;

    public void ClearAllFilters()
    {
        // This goes through the setter, so the officer filter is cleared too and the officer list
        // reloads across all departments.
        SelectedDepartment = 0;
        Grid?.ClearAllFilters();
    }

    public async Task ReadItems(GridReadEventArgs args)
    {
        if (_currentUser == null) await InitializeGlobalFilters();

        var request = args.Request.ToSearchRequest(null);

        AppendGlobalFilters(request);

        // Global filters are appended first, so a department selection alone makes this true. For
        // example, department 5 with no column filters gives one filter. If Filters is null, no
        // filters are added and this stays false.
        HasActiveFilters = request.Filters != null && request.Filters.Any();

        var result = await _taxableAcreageService.SearchAsync(request);

        var items = result.Items.Select(dto => new TaxableAcreageGridItemViewModel(dto)).ToList();

        // The list is rebuilt on every read from the states the service reports as in use.
        StatesFilter.Clear();
        StatesFilter.AddRange((await GetStatesFilter()).Select(x => new StatesFilterListItem(x)));

        args.Data = items;
        args.Total = result.TotalItemCount;

        StateHasChanged();
    }

    public async Task InitializeAsync()
    {
        var lookups = await _lookupService.GetLookupsAsync();

        States = lookups.States.ToList();

        var departments = await _orgService.GetBanksAsync();
        // If the service returns null, the previous list is kept, which starts out empty.
        Departments = departments ?? Departments;
    }

    public async Task OnAddTaxableAcreageClicked()
    {
        // The form receives States as it is at click time, which is null until InitializeAsync has
        // finished.
        TaxableAcreageAddOrEdit = new TaxableAcreageAddViewModel(_taxableAcreageService, _namedPartyService, _farmService)
        {
            States = States,
            Close = CloseForm
        };

        // A null account means there is no account context when the form loads for a new record.
        await TaxableAcreageAddOrEdit.LoadAsync(null);

        ShowForm();
    }

    public async Task OnEditTaxableAcreageClicked(object item)
    {
        if (item is not TaxableAcreageGridItemViewModel taxableAcreage) return;

        var account = await _accountService.GetAsync(taxableAcreage.Dto.AccountId);

        TaxableAcreageAddOrEdit = new TaxableAcreageEditViewModel(_taxableAcreageService, _namedPartyService, _farmService)
        {
            States = States,
            Close = CloseForm
        };

        await TaxableAcreageAddOrEdit.LoadAsync(account);

        // This runs after LoadAsync, so the selected row's values are applied on top of whatever
        // loading filled in.
        TaxableAcreageAddOrEdit.UpdateFrom(taxableAcreage.Dto);
        ShowForm();
    }

    public async Task OnTaxableAcreageAddedAsync()
    {
        StateHasChanged();
        // The rebind is started but not awaited.
        RebindData();
        await Task.CompletedTask;
    }

    public void OnFormVisibleChanged(bool isVisible)
    {
        IsAddEditFormVisible = isVisible;
        StateHasChanged();
    }

    public void OnItemDelete(object item)
    {
        if (item is not TaxableAcreageGridItemViewModel taxableAcreage) return;

        // The callback runs only if the user confirms. It deletes by the row's id and then
        // refreshes the grid.
        DeleteConfirmationDialog.Show("Remove Taxable Acreage?",
            $"Are you sure you want to remove Taxable Acreage of {taxableAcreage.Farm!.ShortName}? This action cannot be undone.",
            async () =>
            {
                var id = taxableAcreage.Dto.Id;
                await _taxableAcreageService.DeleteAsync(id);
                RebindData();
            },
            "Delete",
            "Cancel"
        );
    }

    public void CloseForm()
    {
        OnFormVisibleChanged(false);
    }

    private void ShowForm()
    {
        OnFormVisibleChanged(true);
    }

    private async Task<ICollection<LookupDto>> GetStatesFilter()
    {
        return await _taxableAcreageService.GetUsedStates()!;
    }

    private async Task InitializeGlobalFilters()
    {
        _currentUser = await _usersService.GetCurrentUser();

        // Setting the department here also resets SelectedOfficer to 0, so the manager check below
        // must come after it.
        SelectedDepartment = _currentUser.Department.Id;

        // Awaited so the officer list is filled before the officer is chosen. The setter has also
        // started an unawaited reload of its own.
        await UpdateOfficersList();

        if (_currentUser.UserGroup.Name == "Manager") SelectedOfficer = _currentUser.Id;
    }

    private async Task UpdateOfficersList()
    {
        var department = SelectedDepartment;
        // A department of 0 means no department filter, so managers from all departments are
        // fetched.
        var users = department == 0 ?
            await _usersService.GetUsersAsync("Manager") :
            await _usersService.GetUsersAsync(department, "Manager");

        // Guards against out-of-order results. If the department changes from 3 to 7 while the
        // request for 3 is pending, the list for 3 is dropped.
        if (department != SelectedDepartment) return;


        Officers.Clear();
        Officers.AddRange(users);
    }

    private void AppendGlobalFilters(SearchRequest request)
    {
        if (request == null) throw new ArgumentNullException(nameof(request));

        // A value of 0 means no filter for that field.
        if (SelectedDepartment != 0) request.Filters?.Add(new QueryFilter("Account.DepartmentId", "eq", SelectedDepartment));

        if (SelectedOfficer != 0) request.Filters?.Add(new QueryFilter("Account.AccountOfficerId", "eq", SelectedOfficer));
    }

    private void GlobalFilterChanged()
    {
        // Going back to page 1 keeps a narrowed result from opening on a page past its end.
        Grid.CurrentPage = 1;
        Grid.RebindAsync();
    }

    private void RebindData()
    {
        Grid.RebindAsync();
    }

    /// <summary>
    /// Wraps a LookupDto as an entry in the grid's states filter list.
    /// </summary>
    public class StatesFilterListItem
    {
        public StatesFilterListItem(LookupDto state)
        {
            State = state;
        }

        public LookupDto State { get; }
    }
}
