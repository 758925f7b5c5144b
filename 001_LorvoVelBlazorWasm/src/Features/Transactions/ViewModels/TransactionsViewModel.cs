/*
 * Backs the transactions list page: it feeds a grid with server-side search results and owns the
 * global department, officer and creator filters, plus the reverse, suppress and post actions.
 * InitializeAsync must run first, because it stores the view that every other method calls back
 * into and loads departments, operation types and users. On the first grid read, the current
 * user's profile seeds the global filters. Each read merges those filters and UTC-adjusted date
 * filters into the grid's search request. Reverse and suppress build child view models whose
 * callbacks close their modal and rebind the grid here.
 */
using System.Collections.ObjectModel;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Queries;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Extensions;
using Telerik.Blazor.Components;
using Telerik.DataSource.Extensions;

namespace LorvoVel.BlazorWasm.Features.Transactions.ViewModels;

public class TransactionsViewModel
{
    private IParentListView? _view;
    private readonly OrgService _orgService;
    private readonly TransactionsService _transactionsService;
    private readonly UsersService _usersService;
    private readonly LookupService _lookupService;
    private UserOutDto? _currentUser;
    private ILoaderAccessor? _loaderAccessor;
    private IErrorHandlerAccessor? _errorHandlerAccessor;
    private int _selectedDepartment;

    public IEnumerable<UserOutDto> OperationsGroupUsers { get; private set; }

    public ObservableCollection<UserOutDto> Officers { get; private set; } = new();

    public TransactionsViewModel(
        OrgService orgService,
        TransactionsService transactionsService,
        UsersService usersService,
        LookupService lookupService,
        ILoaderAccessor loaderAccessor,
        IErrorHandlerAccessor errorHandlerAccessor)
    {
        _orgService = orgService;
        _transactionsService = transactionsService;
        _usersService = usersService;
        _lookupService = lookupService;
        _loaderAccessor = loaderAccessor;
        _errorHandlerAccessor = errorHandlerAccessor;
        OperationTypesFilter = new();
    }

    public IEnumerable<BankDto> Departments { get; private set; }
    public List<OperationTypeFilterItem> OperationTypesFilter { get; }
    /// <summary>
    /// Changing the department clears the officer choice and starts a background reload of Officers
    /// limited to that department; 0 means all departments.
    /// </summary>
    public int SelectedDepartment
    {
        get => _selectedDepartment;
        set
        {
            _selectedDepartment = value;
            SelectedOfficer = 0;
            RefreshOfficersList();
        }
    }
    public int SelectedOfficer { get; set; }
    public int SelectedCreatedByUser { get; set; }
    public bool HasActiveFilters { get; set; }

    public bool IsPostTransactionFormVisible
    {
        get;
        private set;
    }

    public void GlobalFilterChanged()
    {
        // Returns to page 1 before rebinding so that a narrower filter does not leave the grid on
        // a page past its new end.
        _view.SetCurrentPage(1);
        _view.GridRebind();
    }

    public async Task ReadItems(GridReadEventArgs args)
    {
        // The current user is loaded once, on the first read, to seed the global filters before
        // they are applied.
        if (_currentUser == null)
            await InitializeGlobalFilters();

        var request = args.Request.ToSearchRequest();
        AppendGlobalFilters(request);
        // Checked after the global filters are appended, so a seeded department alone counts as an
        // active filter when Filters exists.
        HasActiveFilters = request.Filters is not null && request.Filters.Any();
        var listResult = await _transactionsService.SearchAsync(request);
        // Each DTO gets its own item view model sharing the service, so grid rows can delete
        // themselves.
        var items = listResult.Items
            .Select(dto => new TransactionItemViewModel(dto, _transactionsService))
            .ToList();
        args.Data = items;
        args.Total = listResult.TotalItemCount;
        _view.UpdateView();
    }

    public async Task InitializeAsync(IParentListView view)
    {
        _view = view;
        // A null bank list becomes an empty one, so Departments can always be enumerated.
        Departments = await _orgService.GetBanksAsync() ?? new List<BankDto>();
        var lookups = await _lookupService.GetLookupsAsync();
        OperationTypesFilter.AddRange(lookups.OperationTypes.Select(o => new OperationTypeFilterItem(o)));
        OperationsGroupUsers = await _usersService.GetUsersForTransactionsAsync();
    }

    public bool IsReverseTransactionModalVisible { get; private set; }
    public ReverseTransactionViewModel? ReverseTransactionModel { get; private set; }

    public void OnReverseTransactionModalVisibleChanged(bool isVisible)
    {
        IsReverseTransactionModalVisible = isVisible;
        _view.UpdateView();
    }
    public void ReverseTransaction(object data)
    {
        // Grid command data that is not a row view model is ignored.
        if (data is not TransactionItemViewModel selectedItem)
        {
            return;
        }

        var sequence = selectedItem.Dto.Sequence;
        // The second callback both hides the modal and rebinds the grid, for use after the
        // reversal runs; the first only hides it.
        ReverseTransactionModel = new ReverseTransactionViewModel(
            selectedItem.Dto.OperationTypeId,
            sequence,
            _transactionsService,
            () => { OnReverseTransactionModalVisibleChanged(false); },
            () => { OnReverseTransactionModalVisibleChanged(false); _view.GridRebind(); },
            _loaderAccessor!,
            _errorHandlerAccessor);
        OnReverseTransactionModalVisibleChanged(true);
    }

    public bool IsSuppressTransactionModalVisible { get; private set; }

    public void OnSuppressTransactionModalVisibleChanged(bool isVisible)
    {
        IsSuppressTransactionModalVisible = isVisible;
        _view.UpdateView();
    }

    public SuppressTransactionViewModel? SuppressTransactionModel { get; private set; }

    public void SuppressUnSuppressTransaction(object data)
    {
        if (data is not TransactionItemViewModel selectedItem)
        {
            return;
        }

        var sequence = selectedItem.Dto.Sequence;
        SuppressTransactionModel = new SuppressTransactionViewModel(
            sequence,
            _transactionsService,
            () => { OnSuppressTransactionModalVisibleChanged(false); },
            () => { OnSuppressTransactionModalVisibleChanged(false); _view.GridRebind(); },
            _loaderAccessor!,
            _errorHandlerAccessor);
        OnSuppressTransactionModalVisibleChanged(true);
    }

    /// <summary>
    /// Being async void, this cannot be awaited by callers. The post runs inside Task.Run with the
    /// loader shown until the service call finishes, and the grid rebinds only when the post
    /// reports success.
    /// </summary>
    public async void PostTransaction(object data)
    {
        if (data is not TransactionItemViewModel item)
            return;

        await Task.Run(async () =>
        {
            _loaderAccessor.Loader.Show();
            try
            {
                if (await _transactionsService.PostTransaction(item.Dto.Sequence))
                    _view!.GridRebind();
            }
            finally
            {
                _loaderAccessor.Loader.Hide();
            }
        });
    }

    public void OnPostTransactionFormVisibleChanged(bool isVisible)
    {
        IsPostTransactionFormVisible = isVisible;
        _view.UpdateView();
    }

    public void ClosePostTransactionForm() => OnPostTransactionFormVisibleChanged(false);

    public void ShowPostTransactionForm() => OnPostTransactionFormVisibleChanged(true);

    public void ClearAllFilters()
    {
        // Setting the department to 0 already clears the officer and reloads all managers; the
        // view then clears its own grid filters.
        SelectedDepartment = 0;
        SelectedOfficer = 0;
        SelectedCreatedByUser = 0;
        _view.ClearAllFilters();
    }

    private async Task InitializeGlobalFilters()
    {
        _currentUser = await _usersService.GetCurrentUser();
        // Assigning the department triggers the setter's background refresh; the awaited reload
        // below fills Officers before the first read goes on.
        SelectedDepartment = _currentUser.Department.Id;
        await UpdateOfficersList();
        // Operations users default to transactions they created, and Manager users to accounts
        // where they are the account officer.
        if (_currentUser.UserGroup.Name == @"Operations")
            SelectedCreatedByUser = _currentUser.Id;
        if (_currentUser.UserGroup.Name == @"Manager")
            SelectedOfficer = _currentUser.Id;
    }

    private async void RefreshOfficersList() => await UpdateOfficersList();

    private async Task UpdateOfficersList()
    {
        // The department is captured before the await, and if the user picks another one
        // meanwhile, this stale result is dropped. For example, switching from 3 to 5 while
        // department 3's managers are loading discards that list.
        var department = SelectedDepartment;
        var officers = department == 0
            ? await _usersService.GetUsersAsync(@"Manager")
            : await _usersService.GetUsersAsync(department, @"Manager");
        if (department != SelectedDepartment)
            return;
        Officers.Clear();
        Officers.AddRange(officers);
    }

    private void AppendGlobalFilters(SearchRequest request)
    {
        if (request is null)
            throw new ArgumentNullException(nameof(request));
        // Each nonzero selection adds an equality filter; if Filters is null, the null-conditional
        // call adds nothing.
        if (SelectedDepartment != 0)
            request.Filters?.Add(
                new QueryFilter("Department.Id", "eq", SelectedDepartment));
        if (SelectedOfficer != 0)
            request.Filters?.Add(
                new QueryFilter("Account.AccountOfficer.Id", "eq", SelectedOfficer));
        if (SelectedCreatedByUser != 0)
            request.Filters?.Add(
                new QueryFilter("CreatedByUser", "eq", SelectedCreatedByUser));
        AppendDateFilters(request, "PostDate");
        AppendDateFilters(request, "EffectiveDate");
    }

    private void AppendDateFilters(SearchRequest request, string dateFieldName)
    {
        const string lte = @"lte";
        if (request == null)
            return;
        // Only the first filter on this field is rewritten. Its value and its first AndFilters
        // value are converted with ToUtcDateTime, and the pair is rebuilt keeping the first
        // operator, while the upper bound always uses lte.
        var filterDto = request.Filters?.FirstOrDefault(f => f.Field == dateFieldName);
        if (filterDto != null)
        {
            var firstDate = ((DateTime)filterDto.Value).ToUtcDateTime();
            var firstOperator = filterDto.Operator;
            var secondDate = filterDto.AndFilters.Count != 0
                ? (DateTime?)((DateTime)filterDto.AndFilters[0].Value).ToUtcDateTime()
                : null;
            var filter = new QueryFilter(dateFieldName, firstOperator, firstDate);
            if (secondDate.HasValue)
                filter.AndFilters.Add(new QueryFilter(dateFieldName, lte, secondDate.Value));
            // The original filter is removed and the rebuilt one appended, so the date filter
            // moves to the end of the list.
            request.Filters.Remove(filterDto);
            request.Filters.Add(filter);
        }
    }
}
