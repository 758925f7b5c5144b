/*
 * State of the Add Sales Commitments window: department, security, officer and account pick the
 * farms (with their yield); for the chosen farm the entered sales are collected in a preview list
 * and committed together, after which the sale notices are generated.
 */
using LorvoVel.Shared.Dtos.FarmDtos;
using System.Collections.ObjectModel;
using LorvoVel.BlazorWasm.Features.Components.ActualInventory;
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Shared.Components.ContextMenu;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AutocompleteDtos;
using LorvoVel.Shared.Dtos.CommitmentDtos;
using LorvoVel.Shared.Dtos.InventoryDtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Extensions;
using Telerik.DataSource.Extensions;
using Microsoft.AspNetCore.Components.Forms;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Components.SalesCommitment.ViewModels;

/// <summary>
/// Changing the department, security or officer resets the account. A new account clears the farm
/// selection and rebinds the farm grid, and a new farm selection clears the location and
/// inventories and reloads them. The grid, modal and dialog properties are set by component
/// reference and stay null until those components render.
/// </summary>
public class AddSalesCommitmentsViewModel : ViewModelBase
{
    private readonly CommitmentService _commitmentService;
    private readonly NamedPartyService _namedPartyService;
    private readonly UsersService _usersService;
    private readonly OrgService _orgService;
    private readonly InventoryService _inventoryService;
    private readonly ProcessingDateService _processingDateService;
    private readonly GrainSaleNoticeHelper _grainSaleNoticeHelper;
    private readonly IErrorHandlerAccessor _errorHandlerAccessor;
    private int? _departmentId;
    private int _securityId;
    private int _selectedOfficer;
    private int _selectedAccount;
    /// <summary>
    /// Never null: the SelectedItems setter turns a null assignment into an empty list.
    /// </summary>
    private IEnumerable<FarmWithYieldDto> _selectedItems = new List<FarmWithYieldDto>();
    private DateTime _saleDate;
    private int? _selectedLocation;
    private UserOutDto _currentUser;
    /// <summary>
    /// Read once in InitializeAsync and used by ResetCommitmentForm as the default sale date.
    /// </summary>
    private DateTime _currentProcessingDate;

    public AddSalesCommitmentsViewModel(CommitmentService commitmentService, NamedPartyService namedPartyService,
        UsersService usersService, OrgService orgService, InventoryService inventoryService,
        ProcessingDateService processingDateService, GrainSaleNoticeHelper grainSaleNoticeHelper,
        IErrorHandlerAccessor errorHandlerAccessor)
    {
        _commitmentService = commitmentService;
        _namedPartyService = namedPartyService;
        _usersService = usersService;
        _orgService = orgService;
        _inventoryService = inventoryService;
        _processingDateService = processingDateService;
        _grainSaleNoticeHelper = grainSaleNoticeHelper;
        _errorHandlerAccessor = errorHandlerAccessor;
        // Validation runs against this view model's own properties. The EditContext is replaced
        // each time the commitment form resets.
        FilterFormEditContext = new EditContext(this);
        // The context menu of the preview grid has a single Delete entry.
        ContextMenuActions = new List<ContextMenuItem> { new() { Text = "Delete", Action = OnCommitmentDelete } };
    }

    #region Controls

    public AdjustActualInventoryModal AdjustActualInventoryModal { get; set; }
    public Autocomplete AutoCompleteRef { get; set; }
    public ConfirmationDialog CancelConfirmationDialog { get; set; }
    public ConfirmationDialog DeleteConfirmationDialog { get; set; }
    public TelerikGrid<FarmWithYieldDto> FarmsForCommitmentGrid { get; set; }
    public NorroLin<CommitmentCreateDto> CommitmentsListGrid { get; set; }

    #endregion

    public bool IsLoading { get; private set; }
    public EditContext FilterFormEditContext { get; private set; }
    public List<ContextMenuItem> ContextMenuActions { get; }

    public List<BankDto> Departments { get; private set; } = new();
    public ObservableCollection<UserOutDto> Officers { get; } = new();
    public ObservableCollection<LocationDto> Locations { get; } = new();
    public ObservableCollection<InventoryOutDto> Inventories { get; } = new();
    public IList<FarmWithYieldDto> FarmsForCommitment { get; private set; } = new List<FarmWithYieldDto>();
    public List<CommitmentCreateDto> CommitmentsList { get; } = new();

    public int? DepartmentId
    {
        get => _departmentId;
        // Assigning the current value returns early, so nothing cascades. Setting SelectedAccount
        // to 0 cascades only if the account was not already 0.
        set { if (value == _departmentId) return; _departmentId = value; SelectedAccount = 0; }
    }

    public int SecurityId
    {
        get => _securityId;
        set { if (value == _securityId) return; _securityId = value; SelectedAccount = 0; }
    }

    public int SelectedOfficer
    {
        get => _selectedOfficer;
        set { if (value == _selectedOfficer) return; _selectedOfficer = value; SelectedAccount = 0; }
    }

    public int SelectedAccount
    {
        get => _selectedAccount;
        set
        {
            if (value == _selectedAccount) return;
            // The rebind task is not awaited, so the setter returns before the rebind finishes.
            _selectedAccount = value;
            SelectedItems = new List<FarmWithYieldDto>();
            _ = RebindFarmsAsync();
        }
    }

    public IEnumerable<FarmWithYieldDto> SelectedItems
    {
        get => _selectedItems;
        set
        {
            // Each assignment clears the location and the inventories, then loads inventories only
            // when a farm remains selected.
            _selectedItems = value ?? new List<FarmWithYieldDto>();
            SelectedLocation = null;
            Inventories.Clear();
            OnPropertyChanged(nameof(SelectedItems));
            if (IsFarmSelected) _ = LoadInventoriesAsync();
        }
    }

    /// <summary>
    /// Only the first selected row counts as the farm the commitments are for.
    /// </summary>
    public FarmWithYieldDto SelectedFarm => SelectedItems.FirstOrDefault();
    public bool IsFarmSelected => SelectedFarm != null;
    public bool CanSave => CommitmentsList.Count > 0;

    public int SelectedElevator { get; set; }
    public int SelectedDeliveryLocation { get; set; }
    public decimal Bushels { get; set; }
    public decimal Price { get; set; }
    public DateTime DeliveryMonth { get; set; }
    public DateTime PayMonth { get; set; }
    public bool SendDeliveryToOwner { get; set; }
    public bool SendDeliveryToPrimaryTenant { get; set; }

    public DateTime SaleDate
    {
        get => _saleDate;
        // Setting the sale date also overwrites DeliveryMonth and PayMonth, so set SaleDate before
        // those two.
        set { _saleDate = value; DeliveryMonth = value; PayMonth = value; }
    }

    public int? SelectedLocation
    {
        get => _selectedLocation;
        // Notifying the Bushels field re-runs its validation, because the bushel limit in
        // GetCurrentMaxBushels depends on the chosen location.
        set { _selectedLocation = value; FilterFormEditContext.NotifyFieldChanged(FilterFormEditContext.Field(nameof(Bushels))); }
    }

    public async Task InitializeAsync()
    {
        IsLoading = true;
        // If the service returns null, the previous department list is kept.
        Departments = (await _orgService.GetBanksAsync())?.ToList() ?? Departments;
        Locations.Clear();
        Locations.AddRange(await _namedPartyService.GetLocations());
        _currentProcessingDate = (await _processingDateService.GetProcessingDateAsync()).Current.ToDateTime();
        _currentUser = await _usersService.GetCurrentUser();
        Officers.Clear();
        Officers.AddRange(await _usersService.GetUsersAsync("Manager"));
        // Must run after the processing date and current user are read above, because it uses both
        // for the default sale date and the default officer.
        SetDefaults();
        // Written to the field directly, so the setter's reset of SelectedAccount does not run.
        _departmentId = _currentUser.Department?.Id;
        IsLoading = false;
        OnPropertyChanged(nameof(IsLoading));
    }

    public void SetDefaults()
    {
        // Writes backing fields rather than properties, so no setter cascades or rebinds run. The
        // officer defaults to the current user only if that user is in the Manager group.
        _securityId = 0;
        _selectedAccount = 0;
        _selectedOfficer = _currentUser?.UserGroup?.Name == "Manager" ? _currentUser.Id : 0;
        _selectedItems = new List<FarmWithYieldDto>();
        FarmsForCommitment = new List<FarmWithYieldDto>();
        CommitmentsList.Clear();
        Inventories.Clear();
        SendDeliveryToOwner = false;
        SendDeliveryToPrimaryTenant = false;
        ResetCommitmentForm();
    }

    public async Task RefreshAfterConfirmCommit()
    {
        // After a commit the preview list and form are cleared, the farms are fetched again and
        // the inventories are reloaded for the selected farm.
        CommitmentsList.Clear();
        ResetCommitmentForm();
        await RebindFarmsAsync();
        if (IsFarmSelected) await LoadInventoriesAsync();
    }

    public void OnAccountChange(AutocompleteItemDto account)
    {
        SelectedAccount = account?.Id ?? 0;
    }

    public async Task ReadItems(GridReadEventArgs args)
    {
        // Farms are fetched only when both the account and the security are positive, otherwise
        // the list is empty. A null result also becomes an empty list.
        FarmsForCommitment = SelectedAccount > 0 && SecurityId > 0
            ? await _commitmentService.GetCommitmentFarms(SelectedAccount, SecurityId) ?? new List<FarmWithYieldDto>()
            : new List<FarmWithYieldDto>();
        args.Data = FarmsForCommitment;
        args.Total = FarmsForCommitment.Count;
    }

    public Task ReadCommitmentItems(GridReadEventArgs args)
    {
        // The preview grid is served from the in-memory list, so nothing is fetched.
        args.Data = CommitmentsList;
        args.Total = CommitmentsList.Count;
        return Task.CompletedTask;
    }

    /// <summary>The most bushels a sale may take: the unpriced inventory of the chosen location (or
    /// of the farm) less what the preview list already takes from it.</summary>
    public decimal GetCurrentMaxBushels()
    {
        // Example: a location with 500 unpriced bushels and preview entries of 120 and 80 for the
        // same farm and location gives 300. A negative remainder gives 0, and a projected farm has
        // no limit. With no location chosen, only entries whose LocationId is null count.
        var unpriced = SelectedLocation.HasValue
            ? Inventories.FirstOrDefault(i => i.LocationId == SelectedLocation)?.Unpriced ?? 0
            : SelectedFarm?.Unpriced ?? 0;
        var listed = CommitmentsList.Where(c => c.FarmId == SelectedFarm?.FarmId && c.LocationId == SelectedLocation).Sum(c => c.Bushels);
        return SelectedFarm?.IsProjected == true ? decimal.MaxValue : Math.Max(unpriced - listed, 0);
    }

    public async Task OnAddCommitmentToList()
    {
        // If any validator fails, Validate returns false and nothing is added.
        if (!FilterFormEditContext.Validate()) return;

        CommitmentsList.Add(new CommitmentCreateDto
        {
            FarmId = SelectedFarm.FarmId,
            SecurityId = SecurityId,
            ElevatorId = SelectedElevator,
            DeliveryLocationId = SelectedDeliveryLocation,
            LocationId = SelectedLocation,
            Bushels = Bushels,
            Price = Price,
            SaleDate = SaleDate,
            DeliveryMonth = DeliveryMonth,
            PayDate = PayMonth,
        });
        // The form reset replaces the EditContext, so earlier validation messages do not carry
        // over to the next entry.
        ResetCommitmentForm();
        await RebindCommitmentsAsync();
    }

    public async Task OnConfirmCommitments()
    {
        // Does nothing when the list is empty.
        if (CommitmentsList.Count == 0) return;

        var created = await _commitmentService.CreateBatchAsync(CommitmentsList);
        // A null result from the service stops here and leaves the list as it was.
        if (created == null) return;

        _errorHandlerAccessor.ErrorHandler?.ShowSuccessMessage("Commitments Added");
        // Sale notices are generated once per farm, each time with the ids of the commitments
        // created for that farm.
        foreach (var farmCommitments in created.GroupBy(c => c.FarmId))
        {
            await _grainSaleNoticeHelper.GenerateSaleNotices(farmCommitments.Select(c => c.Id).ToArray(), SelectedAccount,
                farmCommitments.Key, SendDeliveryToOwner, SendDeliveryToPrimaryTenant, SelectedOfficer);
        }
        CommitmentsList.Clear();
    }

    public void OnAdjust()
    {
        // A farm must be selected, because SelectedFarm.FarmId is read here. A null department is
        // sent as 0.
        AdjustActualInventoryModal?.Show(ModalMode.Add,
            new InventoryAddDto(DepartmentId ?? 0, SelectedAccount, SelectedFarm.FarmId, SelectedOfficer, SecurityId), false);
    }

    public async void InventoryUpdated(bool changed)
    {
        // Refreshes only when the modal reports that the inventory changed.
        if (!changed) return;
        await RebindFarmsAsync();
        if (IsFarmSelected) await LoadInventoriesAsync();
    }

    private void OnCommitmentDelete(object commitment)
    {
        // The entry is removed, and the grid rebound, only inside the confirm callback.
        DeleteConfirmationDialog.Show("Remove commitment?", "Are you sure you want to remove this commitment from the list?",
            async () =>
            {
                CommitmentsList.Remove((CommitmentCreateDto)commitment);
                await RebindCommitmentsAsync();
            }, confirmButtonText: "Delete");
    }

    private void ResetCommitmentForm()
    {
        SelectedElevator = 0;
        SelectedDeliveryLocation = 0;
        // Sets the field directly, which skips the setter's Bushels notification; the EditContext
        // is replaced below anyway.
        _selectedLocation = null;
        Bushels = 0;
        Price = 0;
        SaleDate = _currentProcessingDate;
        // The new EditContext drops all earlier validation state, so the UI must use this new
        // instance.
        FilterFormEditContext = new EditContext(this);
    }

    private async Task LoadInventoriesAsync()
    {
        var inventories = await _inventoryService.GetInventoriesList(SelectedAccount, SecurityId, SelectedFarm.FarmId);
        Inventories.Clear();
        Inventories.AddRange(inventories ?? new List<InventoryOutDto>());
        OnPropertyChanged(nameof(Inventories));
    }

    private async Task RebindFarmsAsync()
    {
        // Rebind makes the grid call ReadItems again, which fetches FarmsForCommitment afresh. The
        // ?. skips this when the grid has not rendered yet.
        FarmsForCommitmentGrid?.Rebind();
        OnPropertyChanged(nameof(FarmsForCommitment));
        await Task.CompletedTask;
    }

    private async Task RebindCommitmentsAsync()
    {
        // Rebinds the preview grid when it has rendered, so it reads CommitmentsList again through
        // ReadCommitmentItems.
        if (CommitmentsListGrid != null) await CommitmentsListGrid.RebindAsync();
        OnPropertyChanged(nameof(CommitmentsList));
    }
}
