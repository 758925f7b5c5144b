/*
 * Drives the ticklers list, on its own page (all accounts, with department and officer filters)
 * and as the account wizard's step (one account). It reads grid pages from the tickler API, opens
 * the add and edit form and deletes ticklers; the page or step is the IParentListView it redraws.
 */
using LorvoVel.BlazorWasm.Features.Ticklers.Services;
using LorvoVel.BlazorWasm.Pages.AccountWizard;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.User;

namespace LorvoVel.BlazorWasm.Features.Ticklers.ViewModels;

/// <summary>
/// The view passed to the constructor can be replaced by OnLoadAsync. Every redraw goes through
/// whichever view is current and is skipped when none is set.
/// </summary>
public class TicklersViewModel : IParentListViewModel, IAccountWizardStepViewModel
{
    private readonly TicklerViewModelFactory _factory;
    private readonly TicklersService _ticklersService;
    private readonly UsersService _usersService;
    private readonly OrgService _orgService;
    private readonly int? _accountId;
    private IParentListView _view;
    /// <summary>
    /// A department of 0 and an officer of 0 mean no filter in reads, and the officer list then
    /// holds all managers.
    /// </summary>
    private int _selectedDepartment;

    public TicklersViewModel(IParentListView view, TicklerViewModelFactory factory, TicklersService ticklersService, int? accountId,
        UsersService usersService, OrgService orgService)
    {
        _view = view;
        _factory = factory;
        _ticklersService = ticklersService;
        _accountId = accountId;
        _usersService = usersService;
        _orgService = orgService;
    }

    public bool IsLoading { get; private set; } = true;
    public bool ShowEmptyGrid { get; private set; }
    public bool HasActiveFilters { get; private set; }
    public bool IsEditFormVisible { get; private set; }
    public bool IsEditFormLoading { get; private set; }
    public TicklerCreateOrEditViewModel EditViewModel { get; private set; }
    public IEnumerable<BankDto> Departments { get; private set; } = new List<BankDto>();
    public IEnumerable<UserOutDto> Officers { get; private set; } = new List<UserOutDto>();
    public int SelectedOfficer { get; set; }
    /// <summary>
    /// Changes to the global filter only rebind the grid. The current department and officer are
    /// read again in ReadItems.
    /// </summary>
    public Action GlobalFilterChangedAction => () => _view?.GridRebind();

    public int SelectedDepartment
    {
        get => _selectedDepartment;
        set
        {
            _selectedDepartment = value;
            SelectedOfficer = 0;
            // Changing the department clears the officer and reloads the officer list without
            // waiting.
            _ = LoadOfficersAsync();
        }
    }

    public async Task OnInitializedAsync()
    {
        // A null reply keeps the empty list.
        Departments = await _orgService.GetBanksAsync() ?? Departments;
        await LoadOfficersAsync();
        await UpdateHasItems();
    }

    public async Task OnLoadAsync(IParentListView view)
    {
        _view = view;
        await UpdateHasItems();
    }

    public async Task UpdateHasItems()
    {
        // Outside the wizard the page always shows its grid, so the count is read only for an account.
        ShowEmptyGrid = _accountId.HasValue && await _ticklersService.GetTicklersCountAsync(_accountId) == 0;
        // Loading ends after the first count, whether or not a count was read.
        IsLoading = false;
        _view?.UpdateView();
    }

    public async Task ReadItems(GridReadEventArgs args)
    {
        var request = args.Request.ToSearchRequest();
        // Measured before the department and officer filters are added, so it reflects only the
        // grid's own column filters.
        HasActiveFilters = request.Filters != null && request.Filters.Any();
        // The extra filters narrow results by the account's department and its account officer.
        if (SelectedDepartment != 0) request.Filters?.Add(new("Account.DepartmentId", "eq", SelectedDepartment));
        if (SelectedOfficer != 0) request.Filters?.Add(new("Account.AccountOfficerId", "eq", SelectedOfficer));
        var response = await _ticklersService.SearchAsync(request, _accountId);
        // A null response yields an empty page with a total of 0.
        args.Data = response?.Items.Select(dto => new TicklerItemViewModel(dto)) ?? new List<TicklerItemViewModel>();
        args.Total = response?.TotalItemCount ?? 0;
    }

    public void ClearAllFilters()
    {
        // The field is written directly, so no officer reload is started.
        _selectedDepartment = 0;
        SelectedOfficer = 0;
        _view?.ClearAllFilters();
    }

    public Task OnAddAsync() => OpenEditFormAsync(null);

    /// <summary>
    /// Anything other than a tickler row is ignored.
    /// </summary>
    public Task OnEditAsync(object item) => item is TicklerItemViewModel tickler ? OpenEditFormAsync(tickler) : Task.CompletedTask;

    public async Task OnItemDeleteAsync(TicklerItemViewModel item)
    {
        await _ticklersService.DeleteAsync(item.Dto.Id);
        // The count is reread before the rebind, so an account's empty state appears once its last
        // tickler is deleted.
        await UpdateHasItems();
        _view?.GridRebind();
    }

    public void OnEditFormVisibleChanged(bool isVisible)
    {
        IsEditFormVisible = isVisible;
        _view?.UpdateView();
    }

    public void CloseEditForm() => OnEditFormVisibleChanged(false);

    private async Task OpenEditFormAsync(TicklerItemViewModel item)
    {
        // The window opens first in its loading state. Then the tickler is fetched, or none for an
        // add, and the factory builds the form's view model.
        IsEditFormLoading = true;
        OnEditFormVisibleChanged(true);
        var dto = item is null ? null : await _ticklersService.GetAsync(item.Dto.Id);
        // The list itself is passed as the form's parent, through which the form closes itself and
        // recounts the items.
        EditViewModel = await _factory.CreateAsync(_view, this, dto, _accountId);
        IsEditFormLoading = false;
        _view?.UpdateView();
    }

    private async Task LoadOfficersAsync()
    {
        // With no department, all managers are listed; otherwise only that department's managers
        // are listed.
        Officers = SelectedDepartment == 0
            ? await _usersService.GetUsersAsync("Manager")
            : await _usersService.GetUsersAsync(SelectedDepartment, "Manager");
        _view?.UpdateView();
    }
}
