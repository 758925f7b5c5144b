/*
 * Holds the state behind the grain sales grid. The page-wide filters for department, officer,
 * security and target percentage are kept here and added to every search and summary request.
 * Setting a filter resets the grid to page 1 and rebinds it, which runs ReadGrainSaleItemsAsync
 * again. The first read loads the current user and seeds the department and, for managers, the
 * officer. Each read also reloads the summary totals with the same filters and computes the
 * bushels left to sell. Viewing or editing a row opens one of two modals, chosen by the record
 * type and prefilled from the row.
 */
using Telerik.Blazor.Components;
using Telerik.DataSource.Extensions;
using LorvoVel.BlazorWasm.Features.Components.ActualInventory;
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Features.Components.ProjectedYield;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.GrainSaleDtos;
using LorvoVel.Shared.Dtos.InventoryDtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Queries;
using System.Collections.ObjectModel;
using LorvoVel.BlazorWasm.Shared;

namespace LorvoVel.BlazorWasm.Features.GrainSales.ViewModels;

public class GrainSalesViewModel
{
    private readonly GrainSaleService _grainSaleService;
    private readonly UsersService _usersService;
    private readonly OrgService _orgService;
    /// <summary>
    /// Stays null until the first grid read, and doubles as the marker that the global filters have
    /// not been seeded yet.
    /// </summary>
    private UserOutDto? _currentUser;
    private int? _departmentId;
    private int? _officerId;
    private int? _securityId;
    private int? _targetPercentage;

    public NorroLin<GrainSaleItemViewModel> Grid { get; set; }
    public IEnumerable<BankDto> Departments { get; private set; } = new List<BankDto>();
    public ObservableCollection<UserOutDto> Officers { get; private set; } = new();

    public ICollection<SummaryItemDto> Items { get; set; } = new List<SummaryItemDto>();
    public Action? StateHasChanged { get; set; }
    public bool HasActiveFilters { get; set; }
    public AddAdjustProjectedYieldModal? AddAdjustProjectedYieldModal { get; set; }
    public AdjustActualInventoryModal? AdjustActualInventoryModal { get; set; }

    /// <summary>
    /// Changing the department clears the officer and security, starts an officer list reload
    /// without waiting for it, and then rebinds. The OfficerId setter and, if the value changed,
    /// the SecurityId setter rebind as well. So one department change can start up to three
    /// rebinds.
    /// </summary>
    public int? DepartmentId
    {
        get => _departmentId;
        set
        {
            _departmentId = value;
            OfficerId = null;
            SecurityId = null;
            RefreshOfficersList();
            GlobalFilterChanged();
        }
    }

    public int? OfficerId
    {
        get => _officerId;
        set
        {
            _officerId = value;
            GlobalFilterChanged();
        }
    }

    public int? SecurityId
    {
        get => _securityId;
        set
        {
            // Only this setter skips the rebind when the value is unchanged. The others rebind on
            // every assignment.
            if (_securityId != value)
            {
                _securityId = value;
                GlobalFilterChanged();
            }
        }
    }

    public int? TargetPercentage
    {
        get => _targetPercentage;
        set
        {
            _targetPercentage = value;
            GlobalFilterChanged();
        }
    }

    public GrainSalesViewModel(GrainSaleService grainSaleService, UsersService usersService, OrgService orgService)
    {
        _grainSaleService = grainSaleService;
        _usersService = usersService;
        _orgService = orgService;
    }

    public async Task InitializeAsync()
    {
        var banksResult = await _orgService.GetBanksAsync();
        // Keeps the existing empty list when the service returns null.
        Departments = banksResult ?? Departments;
    }

    public async Task ReadGrainSaleItemsAsync(GridReadEventArgs args)
    {
        if (_currentUser is null)
            await InitializeGlobalFilters();

        var request = args.Request.ToSearchRequest();
        // Computed before AppendGlobalFilters runs, so it reflects only the grid's own column
        // filters.
        HasActiveFilters = request.Filters.Any();
        AppendGlobalFilters(request);

        var result = await _grainSaleService.SearchAsync(request);
        var grainSaleOutDtos = result.Items.ToList();

        CalculateBushelsToSell(grainSaleOutDtos);

        // Must come after the item search, because RefreshSummary changes the paging on the same
        // args.Request object.
        await RefreshSummary(args);

        var items = grainSaleOutDtos.Select(i => new GrainSaleItemViewModel(i)).ToList();

        args.Data = items;
        args.Total = result.TotalItemCount;
    }

    private async Task InitializeGlobalFilters()
    {
        _currentUser = await _usersService.GetCurrentUser();

        // Goes through the setter, so it also clears the officer and triggers a rebind. The
        // awaited reload that follows ensures Officers is filled before the officer may be set.
        DepartmentId = _currentUser.Department.Id;
        await UpdateOfficersList();

        // Only users whose group name is exactly "Manager" get the officer filter set to
        // themselves.
        if (_currentUser.UserGroup.Name == "Manager") OfficerId = _currentUser.Id;

        StateHasChanged?.Invoke();
    }

    private void CalculateBushelsToSell(List<GrainSaleOutDto> grainSaleOutDtos)
    {
        if (TargetPercentage.HasValue)
            foreach (var dto in grainSaleOutDtos)
                dto.BushelsToSell = dto.BeginningInventory * TargetPercentage.Value / 100 - dto.BushelsSold;
    }

    private async Task RefreshSummary(GridReadEventArgs args)
    {
        // Zeroes the paging before building the summary request, so the summary is not limited to
        // the current page.
        args.Request.Page = 0;
        args.Request.PageSize = 0;

        var request = args.Request.ToSearchRequest();
        AppendGlobalFilters(request);

        var result = await _grainSaleService.GetGrainSalesSummaryAsync(request);

        Items = result.Items;

        // StateHasChanged must be assigned by the page before the first read. The null-forgiving
        // call throws if it is still null.
        StateHasChanged!();
    }

    private async Task UpdateOfficersList()
    {
        // Without a department, all users with the "Manager" role are listed. With one, only that
        // department's managers are listed.
        var officers = DepartmentId is null
            ? await _usersService.GetUsersAsync("Manager")
            : await _usersService.GetUsersAsync(DepartmentId.Value, "Manager");
        Officers.Clear();
        Officers.AddRange(officers);
    }

    /// <summary>
    /// async void lets the DepartmentId setter start the reload without awaiting it.
    /// </summary>
    private async void RefreshOfficersList()
    {
        await UpdateOfficersList();
    }

    public void ClearAllFilters()
    {
        DepartmentId = null;
        OfficerId = null;
        SecurityId = null;

        // The setters above reset the global filters. This call clears the grid's column filters.
        Grid?.ClearAllFilters();
    }

    public async void OnItemViewAsync(object item)
    {
        var mode = ModalMode.View;

        var dto = (item as GrainSaleItemViewModel)!.Dto;

        var preDefinedValues = GetPreDefinedValues(dto);
        // A type Id of 1 opens the actual inventory modal with its extra flag set to true. Every
        // other type opens the projected yield modal.
        if (dto!.Type.Id == 1)
            AdjustActualInventoryModal!.Show(mode, preDefinedValues, true);
        else
            AddAdjustProjectedYieldModal!.Show(mode, preDefinedValues);
    }

    public async void OnItemEditAsync(object item)
    {
        var mode = ModalMode.Edit;

        var dto = (item as GrainSaleItemViewModel)!.Dto;

        var preDefinedValues = GetPreDefinedValues(dto);
        if (dto!.Type.Id == 1)
            AdjustActualInventoryModal!.Show(mode, preDefinedValues, true);
        else
            AddAdjustProjectedYieldModal!.Show(mode, preDefinedValues);
    }

    public async void Refresh(bool changed)
    {
        // RebindAsync runs ReadGrainSaleItemsAsync again, which reloads both the rows and the
        // summary.
        await Grid.RebindAsync();
    }

    private InventoryAddDto GetPreDefinedValues(GrainSaleOutDto item)
    {
        // The argument order must match the InventoryAddDto constructor: department, account,
        // farm, officer, security.
        return new InventoryAddDto(item.DepartmentId, item.AccountId, item.FarmId, item.OfficerId, item.SecurityId);
    }

    private void AppendGlobalFilters(SearchRequest request)
    {
        if (request is null)
            throw new ArgumentNullException(nameof(request));

        // A filter is added only when it has a value, and nothing is added if request.Filters is
        // null. The first argument names the server-side field.
        if (DepartmentId.HasValue)
            request.Filters?.Add(new QueryFilter("DepartmentId", "eq", DepartmentId));

        if (OfficerId.HasValue)
            request.Filters?.Add(new QueryFilter("OfficerId", "eq", OfficerId));

        if (SecurityId.HasValue)
            request.Filters?.Add(new QueryFilter("SecurityId", "eq", SecurityId));

        if (TargetPercentage.HasValue)
            request.Filters?.Add(new QueryFilter("TargetPercentage", "eq", TargetPercentage));
    }

    private async void GlobalFilterChanged()
    {
        // Grid is null until the page assigns it, so filter changes made before then only store
        // the value. Going back to page 1 keeps a narrower result from leaving the grid on a page
        // past its end.
        if (Grid is not null)
        {
            Grid.CurrentPage = 1;
            await Grid.RebindAsync();
        }
    }
}
