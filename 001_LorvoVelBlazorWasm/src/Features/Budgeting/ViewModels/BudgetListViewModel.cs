/*
 * Drives the budget grid, its filter controls and the summary panel. Setting department, officer,
 * account, farm or budget year cascades to lower filters, which reset. A changed filter drops
 * pending edits, returns the grid to page one, rebinds it and refreshes the summary. Grid reads
 * load user defaults on the first call, send the global filters with the grid's own request, and
 * overlay unsaved edits on the returned rows. Edits build up in two collections until
 * ConfirmBudgetEditing sends them in one call or CancelBudgetEdit discards them. The host page
 * supplies StateHasChanged and Grid.
 */
using LorvoVel.BlazorWasm.Features.Budgeting;
using LorvoVel.BlazorWasm.Features.Budgeting.ViewModels;
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.Budgeting;
using LorvoVel.Shared.Dtos.GrainSaleDtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Queries;
using System.Collections.ObjectModel;
using Telerik.Blazor.Components;
using Telerik.DataSource.Extensions;

namespace LorvoVel.BlazorWasm.Features.Budgeting.ViewModels;

public class BudgetListViewModel
{
    private readonly Loader _loader;
    private readonly UsersService _usersService;
    private readonly BudgetingService _budgetingService;
    private readonly OrgService _orgService;
    private readonly ProcessingDateService _processingDateService;
    private readonly FarmService _farmService;
    private List<BudgetListGridItemViewModel> _gridItems = new List<BudgetListGridItemViewModel>();
    private UserOutDto _currentUser;
    /// <summary>
    /// Unsaved amount changes for rows that already have a budget record, keyed by record Id; the
    /// newest edit for an Id wins.
    /// </summary>
    private Dictionary<int, decimal> _changedBudgetAmounts = new Dictionary<int, decimal>();
    /// <summary>
    /// Unsaved budgets for rows with no record yet (Id 0), one per account, farm, year and GL
    /// account.
    /// </summary>
    private List<CreateBudgetDto> _addedBudgets = new List<CreateBudgetDto>();
    private int _accountId;
    private int? _budgetYear;
    private int? _selectedOfficer;
    private int? _departmentId;
    private int? _selectedFarm;

    public IEnumerable<BankDto> Departments { get; private set; } = new List<BankDto>();
    public ObservableCollection<UserOutDto> Officers { get; private set; } = new ObservableCollection<UserOutDto>();
    public ICollection<SummaryItemDto> SummaryItems { get; set; } = new List<SummaryItemDto>();

    public BudgetListViewModel(
        UsersService usersService,
        BudgetingService budgetingService,
        ProcessingDateService processingDateService,
        OrgService orgService,
        ILoaderAccessor loaderAccessor,
        FarmService farmService)
    {
        _usersService = usersService;
        _budgetingService = budgetingService;
        _processingDateService = processingDateService;
        _orgService = orgService;
        _farmService = farmService;
        _loader = loaderAccessor.Loader;
    }

    public int? SelectedDepartment
    {
        get { return _departmentId; }
        set
        {
            // The equality guard stops the cascade below from running when the same department is
            // chosen again. Changing the department clears the account and officer, and that can
            // reset the farm and reload the grid, before the officer list is fetched again.
            if (_departmentId != value)
            {
                _departmentId = value;
                AccountId = 0;
                SelectedOfficer = null;
                UpdateOfficersListAndRender();
            }
        }
    }

    public int? SelectedOfficer
    {
        get { return _selectedOfficer; }
        set
        {
            if (_selectedOfficer != value)
            {
                _selectedOfficer = value;
                OfficerUpdated();
            }
        }
    }

    public int? BudgetYear
    {
        get { return _budgetYear; }
        set
        {
            // Assigning the field directly, as InitializeGlobalFilters does, sets the year without
            // triggering a reload.
            if (_budgetYear != value)
            {
                _budgetYear = value;

                GlobalFilterChanged();
            }
        }
    }

    public int AccountId
    {
        get { return _accountId; }
        set
        {
            if (_accountId != value)
            {
                // AccountUpdated clears the farm first, which can itself trigger a reload;
                // GlobalFilterChanged then reloads again for the new account.
                _accountId = value;

                AccountUpdated();
                GlobalFilterChanged();
            }
        }
    }

    public int? SelectedFarm
    {
        get { return _selectedFarm; }
        set
        {
            if (_selectedFarm != value)
            {
                _selectedFarm = value;
                GlobalFilterChangedAction();
            }
        }
    }

    public bool ListAllGls { get; set; }

    public Action StateHasChanged { get; set; }
    public Func<GridReadEventArgs, Task> ReadItemsAction => ReadItems;

    public NorroLin<BudgetListGridItemViewModel> Grid { get; set; }

    public bool HasActiveFilters { get; set; }
    public Action GlobalFilterChangedAction => GlobalFilterChanged;

    /// <summary>
    /// Cancel and Save share one condition: there is at least one pending change or added budget.
    /// </summary>
    public bool CancelEnabled => _changedBudgetAmounts.Any() || _addedBudgets.Any();
    public bool SaveEnabled => _changedBudgetAmounts.Any() || _addedBudgets.Any();

    public int MinYear => 1900;
    public int MaxYear => 2200;

    /// <summary>
    /// Each setter cascades, so later assignments are often already no-ops; for example, clearing
    /// the department has already set AccountId to 0.
    /// </summary>
    public void ClearAllFilters()
    {
        SelectedDepartment = null;
        SelectedOfficer = null;

        AccountId = 0;

        SelectedFarm = null;

        Grid?.ClearAllFilters();
    }

    public async Task InitializeAsync()
    {
        var banks = await _orgService.GetBanksAsync();
        Departments = banks ?? Departments;
    }

    /// <summary>
    /// Expects the edited row to be in the current page, matched by Id for existing records or by
    /// GlAccountId for new ones. Updating the cached row's amount keeps it in step, so repeating
    /// the same value records nothing new.
    /// </summary>
    public void OnItemEdit(GridCommandEventArgs args)
    {
        BudgetListGridItemViewModel item = (BudgetListGridItemViewModel)args.Item;

        if (item.Id != 0)
        {
            BudgetListGridItemViewModel target = _gridItems.First(x => x.Id == item.Id);

            if (item.BudgetAmount != target.BudgetAmount)
            {
                // TryAdd fails when the Id is already pending, and the indexer then overwrites it.
                // For example, editing row 7 to 100 and then to 150 leaves only 7 → 150.
                if (_changedBudgetAmounts.TryAdd(item.Id, item.BudgetAmount) == false)
                {
                    _changedBudgetAmounts[item.Id] = item.BudgetAmount;
                }

                target.BudgetAmount = item.BudgetAmount;
            }
        }
        else
        {
            BudgetListGridItemViewModel target = _gridItems.First(x => x.GlAccountId == item.GlAccountId);

            if (item.BudgetAmount != target.BudgetAmount)
            {
                // BudgetYear.Value needs a selected year, which ReadItems also requires before it
                // loads any rows. Matching on account, farm, year and GL stops a second edit from
                // adding a duplicate create entry.
                CreateBudgetDto createBudgetDto = _addedBudgets.FirstOrDefault(x =>
                    x.AccountId == AccountId &&
                    x.FarmId == SelectedFarm &&
                    x.BudgetYear == BudgetYear.Value &&
                    x.GlAccountId == item.GlAccountId);

                if (createBudgetDto != null)
                {
                    createBudgetDto.BudgetAmount = item.BudgetAmount;
                }
                else
                {
                    _addedBudgets.Add(new CreateBudgetDto
                    {
                        AccountId = AccountId,
                        FarmId = SelectedFarm,
                        BudgetYear = BudgetYear.Value,
                        GlAccountId = item.GlAccountId,
                        BudgetAmount = item.BudgetAmount
                    });
                }

                target.BudgetAmount = item.BudgetAmount;
            }
        }
    }

    public void CancelBudgetEdit()
    {
        // Clearing the cache and both pending collections and then rebinding makes the grid read
        // fresh server values with no overlay.
        _loader.Show();

        _gridItems.Clear();
        _changedBudgetAmounts.Clear();
        _addedBudgets.Clear();
        Grid.Rebind();

        _loader.Hide();
    }

    public async Task ConfirmBudgetEditing()
    {
        // The pending collections are cleared only after the service call returns, so if it throws
        // they stay pending and Save remains enabled.
        await _budgetingService.CreateOrUpdateBudgets(new UpdateBudgetsDto
        {
            AccountId = AccountId,
            BudgetYear = BudgetYear.Value,
            BudgetAmountUpdates = _changedBudgetAmounts,
            CreateBudgets = _addedBudgets
        });

        _changedBudgetAmounts.Clear();
        _addedBudgets.Clear();
        _gridItems.Clear();
        Grid?.Rebind();
    }

    private async Task ReadItems(GridReadEventArgs args)
    {
        // _currentUser is null only before the first read, so user defaults are loaded once,
        // lazily, when the grid first asks for data.
        if (_currentUser == null)
        {
            await InitializeGlobalFilters();
        }

        // Without an account and a year the method returns without setting args.Data or
        // args.Total.
        if (AccountId == 0 || BudgetYear.HasValue == false)
        {
            return;
        }

        SearchRequest searchRequest = args.Request.ToSearchRequest();
        AppendGlobalFilters(searchRequest);


        // Checked after AppendGlobalFilters, so the global filters added there also count as
        // active.
        HasActiveFilters = searchRequest.Filters != null && searchRequest.Filters.Any();

        ListResultDto<BudgetOutDto> result = await _budgetingService.SearchAsync(searchRequest);

        if (result != null)
        {
            _gridItems = result.Items
                .Select(dto =>
                {
                    // Reapplies unsaved edits to freshly loaded rows so they survive paging and
                    // rebinds. For example, if record 12 was edited to 500 and the server still
                    // returns 400, the row shows 500. New-budget rows match on GlAccountId alone.
                    if (_changedBudgetAmounts.TryGetValue(dto.Id, out decimal changedAmount))
                    {
                        dto.BudgetAmount = changedAmount;
                    }
                    else
                    {
                        CreateBudgetDto createBudgetDto = _addedBudgets.FirstOrDefault(x => x.GlAccountId == dto.GlAccountId);
                        if (createBudgetDto != null)
                        {
                            dto.BudgetAmount = createBudgetDto.BudgetAmount;
                        }
                    }

                    return new BudgetListGridItemViewModel(dto);
                })
                .ToList();

            args.Data = _gridItems;
            args.Total = result.TotalItemCount;
        }
        else
        {
            args.Data = new List<BudgetListGridItemViewModel>();
            args.Total = 0;
        }

        StateHasChanged?.Invoke();
    }

    private async Task InitializeGlobalFilters()
    {
        // Setting SelectedDepartment through its setter runs the full cascade, including an
        // officer-list reload.
        _currentUser = await _usersService.GetCurrentUser();
        SelectedDepartment = _currentUser.Department.Id;
        var processingDate = await _processingDateService.GetProcessingDateAsync();
        // The default budget year is the year after the current processing year; for example,
        // processing year N gives N + 1.
        _budgetYear = processingDate.Current.Year + 1;

        await UpdateOfficersList();

        // Only for the user group named "Manager" does the officer filter preselect the current
        // user, which in turn resets the account through OfficerUpdated.
        if (_currentUser.UserGroup.Name == "Manager")
        {
            SelectedOfficer = _currentUser.Id;
        }

        await RefreshSummary();

        StateHasChanged?.Invoke();
    }

    private void AppendGlobalFilters(SearchRequest request)
    {
        if (request is null)
        {
            throw new ArgumentNullException(nameof(request));
        }

        // The farm and ShowAllGLs filters are added only with an account. With no account, only
        // the year filter is sent.
        if (BudgetYear != 0)
        {
            request.Filters?.Add(new QueryFilter("BudgetYear", "eq", BudgetYear));
        }

        if (AccountId != 0)
        {
            request.Filters?.Add(new QueryFilter("AccountId", "eq", AccountId));

            request.Filters?.Add(new QueryFilter("FarmId", "eq", SelectedFarm));

            request.Filters?.Add(new QueryFilter("ShowAllGLs", "eq", ListAllGls));
        }
    }

    /// <summary>
    /// Runs on any global filter change: it discards all pending edits, returns to page one and
    /// rebinds before the summary refreshes. It is async void, so callers cannot await it.
    /// </summary>
    private async void GlobalFilterChanged()
    {
        _gridItems.Clear();
        _changedBudgetAmounts.Clear();
        _addedBudgets.Clear();

        if (Grid != null)
        {
            Grid.CurrentPage = 1;
            await Grid.RebindAsync();
        }

        await RefreshSummary();
        StateHasChanged?.Invoke();
    }

    /// <summary>
    /// A new officer invalidates the chosen account, which in turn clears the farm.
    /// </summary>
    private void OfficerUpdated()
    {
        AccountId = 0;
    }

    private async Task AccountUpdated()
    {
        SelectedFarm = null;
        StateHasChanged();
    }

    private async void UpdateOfficersListAndRender()
    {
        await UpdateOfficersList();
        StateHasChanged?.Invoke();
    }

    /// <summary>
    /// With no department selected, officers come from every department; either way, the list is
    /// filled with users of the "Manager" group.
    /// </summary>
    private async Task UpdateOfficersList()
    {
        IEnumerable<UserOutDto> officers = SelectedDepartment.HasValue
            ? await _usersService.GetUsersAsync(SelectedDepartment.Value, "Manager")
            : await _usersService.GetUsersAsync("Manager");

        // Officers is cleared and refilled rather than replaced, so anything bound to the
        // collection keeps the same instance.
        Officers.Clear();
        Officers.AddRange(officers);
    }

    private async Task RefreshSummary()
    {
        // The first call only adds the four placeholder entries and returns, fetching nothing.
        // Later calls update those entries by position, so this insertion order fixes what index 0
        // to 3 mean.
        if (!SummaryItems.Any())
        {
            SummaryItems.Add(new SummaryItemDto("Crop Operating", "-"));
            SummaryItems.Add(new SummaryItemDto("Other Operating", "-"));
            SummaryItems.Add(new SummaryItemDto("Government", "-"));
            SummaryItems.Add(new SummaryItemDto("Real Estate Taxes", "-"));

            return;
        }

        if (AccountId != 0 && BudgetYear.HasValue)
        {
            // Each factor is a fraction shown as a percentage with two decimals; for example,
            // 0.1234 becomes 12.34%.
            var budgetFactor = await _budgetingService.GetBudgetFactor(0, BudgetYear.Value, null, AccountId);
            SummaryItems.ElementAt(0).Value = $"{Math.Round(budgetFactor.CropOperatingExpenses * 100, 2)}%";
            SummaryItems.ElementAt(1).Value = $"{Math.Round(budgetFactor.OtherOperatingExpenses * 100, 2)}%";
            SummaryItems.ElementAt(2).Value = $"{Math.Round(budgetFactor.GovernmentPayments * 100, 2)}%";
            SummaryItems.ElementAt(3).Value = $"{Math.Round(budgetFactor.RealEstateTaxes * 100, 2)}%";
        }
        else
        {
            SummaryItems.ElementAt(0).Value = "-";
            SummaryItems.ElementAt(1).Value = "-";
            SummaryItems.ElementAt(2).Value = "-";
            SummaryItems.ElementAt(3).Value = "-";
        }
    }
}
