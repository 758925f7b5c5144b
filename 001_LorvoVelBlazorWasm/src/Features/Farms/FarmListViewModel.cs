/*
 * Backs a farm list grid. It loads departments, tracks the selected department and officer, and
 * answers the grid's read callback by turning the grid request into a search request with those
 * selections added as filters. On the first read it fetches the current user, preselects that
 * user's department, and, for a "Manager", the user as officer. A department change reloads the
 * officer list in the background, and each read waits for that reload before searching.
 */
using System.Collections.ObjectModel;
using System.Web;

using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.BlazorWasm.ViewModels.FarmsGrid;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.FarmDtos;
using LorvoVel.Shared.Dtos.User;

using Microsoft.AspNetCore.Components;

using Telerik.Blazor.Components;
using Telerik.DataSource.Extensions;

namespace LorvoVel.BlazorWasm.Features.Farms;

public class FarmListViewModel
{
    private readonly UsersService _usersService;
    private readonly FarmService _farmService;
    private readonly OrgService _orgService;
    private int _selectedDepartment;
    /// <summary>
    /// Holds the latest officer reload. It starts completed, so a read made before any department
    /// change does not wait.
    /// </summary>
    private Task _officersUpdate = Task.CompletedTask;
    private UserOutDto? _currentUser;

    public IEnumerable<BankDto> Departments { get; private set; } = new List<BankDto>();
    public ObservableCollection<UserOutDto> Officers { get; private set; } = new();

    public FarmListViewModel(FarmService farmService, OrgService orgService, UsersService usersService)
    {
        // Each field is assigned inside its null check, so a null argument throws during
        // construction.
        ArgumentNullException.ThrowIfNull(_usersService = usersService, nameof(usersService));
        ArgumentNullException.ThrowIfNull(_farmService = farmService, nameof(farmService));
        ArgumentNullException.ThrowIfNull(_orgService = orgService, nameof(orgService));
    }

    public NorroLin<FarmGridItemViewModel> Grid { get; set; } = default!;
    public bool HasActiveFilters { get; set; }
    public Func<GridReadEventArgs, Task> ReadItemsAction => ReadItems;
    public Action GlobalFilterChangedAction => GlobalFilterChanged;
    public Action ClearAllFiltersAction => ClearAllFilters;
    public Action? StateHasChanged { get; set; }

    public int SelectedDepartment
    {
        get => _selectedDepartment;
        set
        {
            // The officer is reset because the old one may not belong to the new department. The
            // reload is started here but not awaited.
            SelectedOfficer = 0;
            _selectedDepartment = value;
            _officersUpdate = UpdateOfficersList();
        }
    }

    public int SelectedOfficer { get; set; }

    public async Task InitializeAsync()
    {
        var departments = await _orgService.GetBanksAsync();
        // A null result keeps the current list, which starts empty.
        Departments = departments ?? Departments;
    }

    /// <summary>
    /// Discards the returned task. The grid rebinds inside it only after the delete completes.
    /// </summary>
    public void OnItemDeleteAction(FarmGridItemViewModel item) { OnItemDeleteAsync(item); }
    private async Task OnItemDeleteAsync(FarmGridItemViewModel item)
    {
        await _farmService.DeleteAsync(item.Dto.Id);
        Grid?.RebindAsync();
    }

    private async Task ReadItems(GridReadEventArgs args)
    {
        if (_currentUser == null)
            await InitializeGlobalFilters();
        // Filters are built from a settled selection, with the matching officer list already
        // loaded.
        await _officersUpdate;

        if (!args.Request.Sorts.Any())
            args.Request.Sorts.Add(new() { Member = $"{nameof(FarmOutDto.Account)}.{nameof(FarmOutDto.Account.ShortName)}" });

        var request = args.Request.ToSearchRequest();
        AppendGlobalFilters(request);
        // Computed after appending, so a selected department or officer alone makes this true.
        HasActiveFilters = request.Filters != null && request.Filters.Any();

        var response = await _farmService.SearchAsync(request);

        if (response != default)
        {
            var viewModel = response.Items.Select(dto => new FarmGridItemViewModel(dto));
            args.Data = viewModel;
            args.Total = response.TotalItemCount;
        }
        else
        {
            // A null response gives the grid an empty page with a total of 0.
            args.Data = new List<FarmGridItemViewModel>();
            args.Total = default;
        }

        StateHasChanged?.Invoke();
    }

    private async Task UpdateOfficersList()
    {
        IEnumerable<UserOutDto> officers;
        var department = SelectedDepartment;
        if (department == 0)
            officers = await _usersService.GetUsersAsync("Manager");
        else
            officers = await _usersService.GetUsersAsync(department, "Manager");
        // Drops stale results when the department changed during the fetch. Example: select 3 and
        // then 5; the reload for 3 finishes, sees 5, and returns without touching Officers.
        if (department != SelectedDepartment)
            return;
        Officers.Clear();
        Officers.AddRange(officers);
    }

    private async Task InitializeGlobalFilters()
    {
        _currentUser = await _usersService.GetCurrentUser();
        SelectedDepartment = _currentUser.Department.Id;
        // Awaited before choosing the officer, so the reset done by the department setter can't
        // overwrite it.
        await _officersUpdate;

        if (_currentUser.UserGroup.Name == "Manager")
            SelectedOfficer = _currentUser.Id;
    }

    private void AppendGlobalFilters(LorvoVel.Shared.Queries.SearchRequest request)
    {
        if (request is null)
            throw new ArgumentNullException(nameof(request));

        // Zero means no filter. If Filters is null, nothing is added.
        if (SelectedDepartment != 0)
            request.Filters?.Add(new("Account.DepartmentId", "eq", SelectedDepartment));

        if (SelectedOfficer != 0)
            request.Filters?.Add(new("Officer", "eq", SelectedOfficer));
    }

    private void GlobalFilterChanged()
    {
        if (Grid != null)
        {
            // Returns to page 1, since fewer rows may now match.
            Grid.CurrentPage = 1;
            Grid.RebindAsync();
        }
    }

    private void ClearAllFilters()
    {
        // Through the setter, zero reloads the officer list for all departments.
        SelectedDepartment = 0;
        SelectedOfficer = 0;
        Grid?.ClearAllFilters();
    }
}
