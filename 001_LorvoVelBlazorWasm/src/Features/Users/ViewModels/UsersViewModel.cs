/*
 * Drives the users page: loads the department and user group filters, reads grid pages from the
 * users API, opens the add and edit form and enables or disables a user.
 */
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;

namespace LorvoVel.BlazorWasm.Features.Users.ViewModels;

public class UsersViewModel
{
    private readonly UsersService _usersService;
    private readonly UsersViewModelFactory _factory;
    private readonly OrgService _orgService;
    private readonly UserGroupService _userGroupService;
    /// <summary>
    /// InitializeAsync sets this view. ReadItems, OnStatusChangeAsync, OnEditFormVisibleChanged and
    /// GridRebind all call through it, so InitializeAsync must run before any of them or they throw
    /// NullReferenceException.
    /// </summary>
    private IParentListView _view;

    public UsersViewModel(UsersService usersService, UsersViewModelFactory factory, OrgService orgService, UserGroupService userGroupService)
    {
        _usersService = usersService;
        _factory = factory;
        _orgService = orgService;
        _userGroupService = userGroupService;
    }

    /// <summary>
    /// Starts true and is cleared only after both filter lists have loaded in InitializeAsync.
    /// </summary>
    public bool IsLoading { get; private set; } = true;
    public bool HasActiveFilters { get; private set; }
    public bool IsEditFormVisible { get; private set; }
    public UserCreateOrEditViewModel EditViewModel { get; private set; }
    public IEnumerable<LookupDto> Departments { get; private set; } = new List<LookupDto>();
    public IEnumerable<LookupDto> UserGroups { get; private set; } = new List<LookupDto>();

    public async Task InitializeAsync(IParentListView view)
    {
        _view = view;
        // A null bank list gives an empty Departments list instead of an exception. Each bank
        // becomes a lookup holding its id and name.
        Departments = (await _orgService.GetBanksAsync() ?? Enumerable.Empty<BankDto>()).Select(d => new LookupDto(d.Id, d.Name));
        // GetUserGroups already turns a null result into an empty list, so no null guard is needed
        // here.
        UserGroups = (await _userGroupService.GetUserGroups()).Select(g => new LookupDto(g.Id, g.Name));
        IsLoading = false;
        _view.UpdateView();
    }

    public async Task ReadItems(GridReadEventArgs args)
    {
        var request = args.Request.ToSearchRequest();
        // True only when the converted request carries at least one filter. Null or empty filters
        // give false.
        HasActiveFilters = request.Filters != null && request.Filters.Any();
        var response = await _usersService.SearchAsync(request);
        // A null response leaves the grid with no rows and a total of 0 rather than throwing.
        args.Data = response?.Items.Select(dto => new UserItemViewModel(dto)) ?? new List<UserItemViewModel>();
        args.Total = response?.TotalItemCount ?? 0;
        _view.UpdateView();
    }

    /// <summary>
    /// Passing no dto makes the factory build a blank user that starts enabled.
    /// </summary>
    public async Task OnAddAsync() => OpenEditForm(await _factory.CreateAsync(this, null));

    public async Task OnEditAsync(object item)
    {
        // Any item that is not a UserItemViewModel is ignored, and no form opens.
        if (item is UserItemViewModel user)
            OpenEditForm(await _factory.CreateAsync(this, user.Dto));
    }

    public async Task OnStatusChangeAsync(UserItemViewModel user, bool isEnabled)
    {
        // The row's own dto is changed and then sent whole to the update call. The grid is then
        // rebound so its pages are read again.
        user.Dto.IsEnabled = isEnabled;
        await _usersService.UpdateAsync(user.Dto.Id, user.Dto);
        _view.GridRebind();
    }

    public void OnEditFormVisibleChanged(bool isVisible)
    {
        IsEditFormVisible = isVisible;
        _view.UpdateView();
    }

    public void CloseEditForm() => OnEditFormVisibleChanged(false);

    public void GridRebind() => _view.GridRebind();

    private void OpenEditForm(UserCreateOrEditViewModel editViewModel)
    {
        // EditViewModel is set before the form is made visible, so the form renders with the new
        // model.
        EditViewModel = editViewModel;
        OnEditFormVisibleChanged(true);
    }
}
