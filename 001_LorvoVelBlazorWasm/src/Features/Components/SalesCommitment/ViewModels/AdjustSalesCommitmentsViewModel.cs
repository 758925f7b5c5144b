/*
 * Drives a dialog for adjusting sales commitments. The user picks a security, account and farm,
 * sees that farm's commitments for the security in a grid, and edits or deletes the selected one.
 * Property setters cascade. A department change clears the security and account, a security or
 * officer change resets the account to 0, an account change clears the farm, and setting a farm
 * starts a reload of locations and a grid rebind, which clears the selected commitment. Selecting
 * a commitment copies its values into the editable properties and loads inventories through
 * PropertyChangedHandler. InitializeAsync must run before the other actions, because it loads the
 * processing date and the current user that they read.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Blazored.FluentValidation;
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Shared.Components.ContextMenu;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AutocompleteDtos;
using LorvoVel.Shared.Dtos.CommitmentDtos;
using LorvoVel.Shared.Dtos.FarmDtos;
using LorvoVel.Shared.Dtos.InventoryDtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Extensions;
using Microsoft.AspNetCore.Components.Forms;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;

namespace LorvoVel.BlazorWasm.Features.Components.SalesCommitment.ViewModels;

public class AdjustSalesCommitmentsViewModel : ViewModelBase
{
    private readonly CommitmentService _commitmentService;
    private readonly FarmService _farmService;
    private readonly NamedPartyService _namedPartyService;
    private readonly SecurityService _securityService;
    private readonly UsersService _usersService;
    private readonly ProcessingDateService _processingDateService;
    private readonly GrainSaleNoticeHelper _grainSaleNoticeHelper;
    private readonly InventoryService _inventoryService;
    private readonly ErrorHandler _errorHandler;
    private readonly OrgService _orgService;


    private int? _departmentId;
    private ObservableCollection<FarmWithYieldDto> _farms;
    private int _selectedAccountId;
    private CommitmentOutDto _selectedCommitment;
    private int? _selectedFarmId;
    private int? _selectedOfficerId;
    private int? _securityId;
    private int? _selectedLocationId;
    private DateTime? _saleDate;
    private UserOutDto _currentUser;
    /// <summary>
    /// Fallback for any delivery, pay or sale date left empty when an update is sent.
    /// </summary>
    private DateTime _currentProcessingDate;
    private JSHelper _JSHelper;
    /// <summary>
    /// Set back to false only by SetDefaults.
    /// </summary>
    public bool IsLoading;

    public AdjustSalesCommitmentsViewModel(SecurityService securityService, UsersService usersService, FarmService farmService, NamedPartyService namedPartyService, CommitmentService commitmentService, GrainSaleNoticeHelper grainSaleNoticeHelper, 
        ProcessingDateService processingDateService, IErrorHandlerAccessor errorHandlerAccessor, InventoryService inventoryService, OrgService orgService, JSHelper JSHelper)
    {
        _securityService = securityService;
        _usersService = usersService;
        _farmService = farmService;
        _namedPartyService = namedPartyService;
        _commitmentService = commitmentService;
        _grainSaleNoticeHelper = grainSaleNoticeHelper;
        _processingDateService = processingDateService;
        _inventoryService = inventoryService;
        _orgService = orgService;
        _errorHandler = errorHandlerAccessor.ErrorHandler;
        _JSHelper = JSHelper;
        // Starts as an empty list so the property is non-null before the grid's first read.
        CommitmentItems = new List<CommitmentOutDto>();
        // Validation runs against this view model's own properties. RefreshContext swaps in a new
        // context whenever the selected commitment changes.
        EditContext = new EditContext(this);
        // This subscription drives the department reset and the copying of a selected commitment
        // into the form.
        PropertyChanged += PropertyChangedHandler;
    }

    /// <summary>
    /// Invoked after a successful plain update. The host must assign it, or Invoke throws a
    /// NullReferenceException.
    /// </summary>
    public Action Close { get; set; }
    /// <summary>
    /// Only stored by InitializeAsync.
    /// </summary>
    public Action OnCloseCallback { get; set; }

    #region Controls

    /// <summary>
    /// Assigned by the view through component references. The update and delete actions call Show
    /// on these dialogs, so they must be set first.
    /// </summary>
    public ConfirmationDialog AdjustConfirmationDialog { get; set; }
    public ConfirmationDialog DeleteConfirmationDialog { get; set; }
    /// <summary>
    /// May be null before the view renders. RebindFarmsDataGridAsync checks for null before
    /// rebinding.
    /// </summary>
    public NorroLin<CommitmentOutDto> CommitmentsListGrid { get; set; }

    #endregion

    public List<ContextMenuItem> ContextMenuActions { get; set; }
    public EditContext EditContext { get; set; }
    public Autocomplete AutoCompleteRef { get; set; }
    public bool SendDeliveryToOwner { get; set; }
    public bool SendDeliveryToPrimaryTenant { get; set; }

    /// <summary>
    /// Element id scrolled to after "adjust and adjust another", so the user returns to the top of
    /// the form.
    /// </summary>
    private readonly string _scrollToElement = "account";

    #region Public Properties

    public ObservableCollection<UserOutDto> Officers { get; } = new();
    public IEnumerable<BankDto> Departments { get; private set; } = new List<BankDto>();

    public int? DepartmentId
    {
        get => _departmentId;
        set
        {
            // The equality guard means assigning the current value raises no event and so triggers
            // no cascade.
            if (value == _departmentId) return;
            _departmentId = value;
            OnPropertyChanged(nameof(DepartmentId));
        }
    }

    public ObservableCollection<LocationDto> Locations { get; set; } = new();

    public IEnumerable<LookupDto> VendorTypes { get; } = new List<LookupDto>();

    public int? SecurityId
    {
        get => _securityId;
        set
        {
            if (value == _securityId) return;
            _securityId = value;
            OnPropertyChanged(nameof(SecurityId));
            // Notifies first, then resets the account to 0. That reset clears the farm in turn if
            // an account was chosen.
            OnSecurityIdChanged();
        }
    }

    public int? SelectedOfficerId
    {
        get => _selectedOfficerId;
        set
        {
            if (value == _selectedOfficerId) return;
            _selectedOfficerId = value;
            OnPropertyChanged(nameof(SelectedOfficerId));
            OnOfficerIdChanged();
        }
    }

    public int SelectedAccountId
    {
        get => _selectedAccountId;
        set
        {
            if (value != _selectedAccountId)
            {
                _selectedAccountId = value;
                OnPropertyChanged(nameof(SelectedAccountId));
                // Goes through the farm setter, which does nothing if the farm was already null.
                SelectedFarmId = null;
            }
        }
    }

    public int? SelectedFarmId
    {
        get => _selectedFarmId;
        set
        {
            if (value == _selectedFarmId) return;
            _selectedFarmId = value;
            OnPropertyChanged(nameof(SelectedFarmId));

            // Not awaited, so the reload may still be running when the setter returns. Callers
            // that need it finished await OnSelectedFarmChangeAsync themselves, as InitializeAsync
            // does.
            _ = Task.Run(() => OnSelectedFarmChangeAsync());
        }
    }

    public AutocompleteItemDto SelectedFarm { get; private set; }
    public int? SelectedElevatorId { get; set; }

    /// <summary>
    /// Has no equality guard and raises no change event. Every assignment overwrites both
    /// DeliveryMonth and PayMonth with the sale date.
    /// </summary>
    public DateTime? SaleDate
    {
        get => _saleDate;
        set
        {
            _saleDate = value;
            OnSaleDateChanged();
        }
    }

    public int? SelectedDeliveryLocationId { get; set; }

    public int? SelectedLocationId
    {
        get => _selectedLocationId;
        set
        {
            if (_selectedLocationId == value) return;
            _selectedLocationId = value;
            // Signals a change on the Bushels field, not on this property. Field-level validation
            // of Bushels therefore runs again when the location changes. No PropertyChanged event
            // is raised.
            EditContext.NotifyFieldChanged(EditContext.Field(nameof(Bushels)));
        }
    }
    /// <summary>
    /// Holds the selected commitment's loaded location, so the loaded value survives after
    /// SelectedLocationId is edited.
    /// </summary>
    public int? OriginalLocationId { get; set; }
    public decimal? Bushels { get; set; }
    /// <summary>
    /// Holds the selected commitment's loaded bushels, unaffected by edits to Bushels.
    /// </summary>
    public decimal? OriginalBushels { get; set; }
    public decimal? Price { get; set; }
    public DateTime? DeliveryMonth { get; set; }

    public DateTime? PayMonth { get; set; }

    public IList<CommitmentOutDto> CommitmentItems { get; private set; }

    /// <summary>
    /// Has no equality guard, so assigning null again still clears all the edit fields through the
    /// handler.
    /// </summary>
    public CommitmentOutDto SelectedCommitment
    {
        get => _selectedCommitment;
        set
        {
            _selectedCommitment = value;
            // The context is replaced before the event is raised, so validation messages from the
            // previous commitment are dropped.
            RefreshContext();
            OnPropertyChanged(nameof(SelectedCommitment));
        }
    }

    public ObservableCollection<InventoryOutDto> Inventories { get; set; } = new();

    #endregion

    #region Public Actions

    /// <summary>
    /// Registers the context menu, loads the processing date, and resets everything through
    /// Refresh. If all three ids are supplied, it then preselects them.
    /// </summary>
    public async Task InitializeAsync(int? securityId = default, int? farmId = default, int? accountId = default, Action onCloseCallback = null)
    {
        OnCloseCallback = onCloseCallback;

        ContextMenuActions = new List<ContextMenuItem>
        {
            new()
            {
                Text = "Delete", Action = OnCommitmentDelete,
            }
        }; 
        
        _currentProcessingDate = (await _processingDateService.GetProcessingDateAsync()).Current.ToDateTime();
        await Refresh();

        if (securityId.HasValue && farmId.HasValue && accountId.HasValue)
        {
            // Assigns the current value to itself, which hits the setter's equality guard and
            // changes nothing.
            DepartmentId = DepartmentId;
            // The order matters. Setting the security resets the account to 0, and setting the
            // account clears the farm, so the farm goes last. For example, with security 5,
            // account 12 and farm 3, the account stays 12 and the farm stays 3.
            SecurityId = securityId;
            SelectedAccountId = accountId.Value;
            SelectedFarmId = farmId;

           // Awaited so initialization ends with locations loaded and the grid rebound. The farm
           // setter's background run performs the same reload as well.
           await OnSelectedFarmChangeAsync();
        }
    }
    
    public async Task OnSelectedFarmChangeAsync()
    {
        await RefreshCommitmentFormAsync();
    }

    /// <summary>
    /// Grid read handler. It returns an empty list unless both a farm and a security are chosen.
    /// Results are ordered newest CreatedDate first, and Total is the full count of what was
    /// returned.
    /// </summary>
    public async Task ReadCommitmentItems(GridReadEventArgs args)
    {
        var commitments = SelectedFarmId.HasValue && SecurityId.HasValue ? await _commitmentService.GetCommitments(SelectedFarmId.Value, SecurityId.Value) : new List<CommitmentOutDto>();

        CommitmentItems = commitments.OrderByDescending(i => i.CreatedDate).ToList();
        args.Data = CommitmentItems;
        args.Total = CommitmentItems.Count;
    }

    /// <summary>
    /// Reloads the location list, then rebinds the grid, which also clears the selected commitment.
    /// </summary>
    public async Task RefreshCommitmentFormAsync()
    {
        var locations = await _namedPartyService.GetLocations();
        Locations.Clear();
        Locations.AddRange(locations);
        await RebindFarmsDataGridAsync();
    }

    /// <summary>
    /// Needs _currentUser from Refresh, or reading its user group throws. Unlike Refresh, it clears
    /// Locations and Officers without reloading them.
    /// </summary>
    public void SetDefaults()
    {
        Locations.Clear();
        Officers.Clear();
        SelectedCommitment = null;
        SecurityId = null;
        // A user whose group name is exactly "Manager" becomes the default officer. Anyone else
        // gets 0.
        SelectedOfficerId = _currentUser.UserGroup.Name == "Manager" ? _currentUser.Id : 0;
        SelectedAccountId = 0; 
        SelectedFarmId = null;

        SendDeliveryToOwner = false;
        SendDeliveryToPrimaryTenant = false;
        IsLoading = false;
    }

    public void RefreshContext()
    {
        EditContext = new EditContext(this);
    }

    /// <summary>
    /// Resets the view: a new EditContext, banks, locations with a grid rebind, the current user
    /// and the officer list, then clears the selections.
    /// </summary>
    public async Task Refresh()
    {
        RefreshContext();
        var departments = await _orgService.GetBanksAsync();
        // A null result keeps the previous department list.
        Departments = departments ?? Departments;

        await RefreshCommitmentFormAsync();

        _currentUser = await _usersService.GetCurrentUser();
        var users = await _usersService.GetUsersAsync("Manager");
        Officers.Clear();
        Officers.AddRange(users);
        SecurityId = null;
        SelectedOfficerId = _currentUser.UserGroup.Name == "Manager" ? _currentUser.Id : 0;
        // Triggers the department reset only if the id actually changes.
        DepartmentId = _currentUser.Department.Id;
        SelectedAccountId = 0;
        SelectedFarmId = null;

        SendDeliveryToOwner = false;
        SendDeliveryToPrimaryTenant = false;
    }

    public void OnSelectedItemsChangedAction(IEnumerable<CommitmentOutDto> dtos)
    {
        // Single selection: the first selected item, or null when the selection is empty.
        SelectedCommitment = dtos.FirstOrDefault();
    }

    /// <summary>
    /// Returns without doing anything if no commitment is selected or any field fails validation.
    /// </summary>
    public async Task AdjustCommitment()
    {
        if (SelectedCommitment == null) return;

        //Conduct field validations
        if (!EditContext.Validate())
        {
            return;
        }


        // Completes once the confirmation dialog is shown. The update itself runs only if the user
        // confirms.
        await OnCommitmentUpdateAsync();
        
        return;
    }

    /// <summary>
    /// Same checks as AdjustCommitment. On success the dialog stays open and scrolls back up
    /// instead of closing.
    /// </summary>
    public async Task AdjustAndAdjustAnotherCommitment()
    {
        if (SelectedCommitment == null) return;

        //Conduct field validations
        if (!EditContext.Validate())
        {
            return;
        }


        await OnCommitmentUpdateWithAdjustAsync();
        
        return;
    }

    /// <summary>
    /// The menu passes the clicked row as an object, which is cast to CommitmentOutDto. A false
    /// response leaves the grid as it is.
    /// </summary>
    public void OnCommitmentDelete(object currentCommitment)
    {
        DeleteConfirmationDialog.Show("Remove commitment?",
            "Are you sure you want to delete this commitment? This action cannot be undone.",
            async () =>
            {
                var response = await _commitmentService.DeleteAsync(((CommitmentOutDto)currentCommitment).Id);
                if (response)
                {
                    await RebindFarmsDataGridAsync();
                }
            }, confirmButtonText: "Delete");
    }

    /// <summary>
    /// The DTO is built inside the confirm callback, so it reads the form values at confirmation
    /// time. Empty numbers and ids become 0 and empty dates become the processing date, while
    /// LocationId stays nullable.
    /// </summary>
    private async Task OnCommitmentUpdateAsync()
    {
        AdjustConfirmationDialog.Show("Update commitment?", "Are you sure you want to update?", async () =>
        {
            var commitmentUpdateDto = new CommitmentUpdateDto()
            {
                Id = SelectedCommitment.Id,
                Bushels = Bushels ?? decimal.Zero,
                Price = Price ?? decimal.Zero,
                DeliveryLocationId = SelectedDeliveryLocationId ?? 0,
                DeliveryMonth = DeliveryMonth ?? _currentProcessingDate,
                ElevatorId = SelectedElevatorId ?? 0,
                FarmId = SelectedFarmId ?? 0,
                LocationId = SelectedLocationId,
                PayDate = PayMonth ?? _currentProcessingDate,
                SaleDate = SaleDate ?? _currentProcessingDate,
                SecurityId = SecurityId ?? 0,
            };

            var response = await _commitmentService.UpdateAsync(commitmentUpdateDto.Id, commitmentUpdateDto);
            if (response)
            {
                _errorHandler.ShowSuccessMessage("Values Updated");

                // Must run before the rebind, because the rebind sets SelectedCommitment to null
                // and reading its Id afterwards would throw.
                await _grainSaleNoticeHelper.GenerateSaleNotices(new[] {SelectedCommitment.Id}, SelectedAccountId,
                    SelectedFarmId ?? 0, SendDeliveryToOwner, SendDeliveryToPrimaryTenant, SelectedOfficerId ?? 0);
                await RebindFarmsDataGridAsync();
                // The send flags are reset so the next update starts without them.
                SendDeliveryToOwner = false;
                SendDeliveryToPrimaryTenant = false;
                Close.Invoke();
            }
        }, confirmButtonText: "Update");
       // Nothing else is awaited, so the returned task finishes as soon as the dialog is shown.
       await Task.CompletedTask;
    }

    /// <summary>
    /// Builds and sends the same update as OnCommitmentUpdateAsync. After success it scrolls to the
    /// account element instead of calling Close.
    /// </summary>
    private async Task OnCommitmentUpdateWithAdjustAsync()
    {
        AdjustConfirmationDialog.Show("Update commitment?", "Are you sure you want to update?", async () =>
        {
            var commitmentUpdateDto = new CommitmentUpdateDto()
            {
                Id = SelectedCommitment.Id,
                Bushels = Bushels ?? decimal.Zero,
                Price = Price ?? decimal.Zero,
                DeliveryLocationId = SelectedDeliveryLocationId ?? 0,
                DeliveryMonth = DeliveryMonth ?? _currentProcessingDate,
                ElevatorId = SelectedElevatorId ?? 0,
                FarmId = SelectedFarmId ?? 0,
                LocationId = SelectedLocationId,
                PayDate = PayMonth ?? _currentProcessingDate,
                SaleDate = SaleDate ?? _currentProcessingDate,
                SecurityId = SecurityId ?? 0,
            };

            var response = await _commitmentService.UpdateAsync(commitmentUpdateDto.Id, commitmentUpdateDto);
            if (response)
            {
                _errorHandler.ShowSuccessMessage("Values Updated");

                await _grainSaleNoticeHelper.GenerateSaleNotices(new[] {SelectedCommitment.Id}, SelectedAccountId,
                    SelectedFarmId ?? 0, SendDeliveryToOwner, SendDeliveryToPrimaryTenant, SelectedOfficerId ?? 0);
                await RebindFarmsDataGridAsync();
                SendDeliveryToOwner = false;
                SendDeliveryToPrimaryTenant = false;
                await _JSHelper.ScrollToElement(_scrollToElement);
            }
        }, confirmButtonText: "Update");
        await Task.CompletedTask;
    }

    #endregion

    #region Property Change Handlers

    /// <summary>
    /// Async void to fit the event signature, so whatever raised the event does not wait for
    /// inventories to load.
    /// </summary>
    private async void PropertyChangedHandler(object sender, PropertyChangedEventArgs args)
    {
        switch (args.PropertyName)
        {
            case nameof(DepartmentId):
            {
                // The security setter resets the account again. Both assignments are guarded, so
                // values that are already reset cause no further events.
                SelectedAccountId = 0;
                SecurityId = null;
                break;
            }

            case nameof(SelectedCommitment):
                // The form fields are copied before inventories load, so the form reflects the
                // selection even while loading is still pending.
                OnSelectedCommitmentChanged(SelectedCommitment);
                await LoadInventories();
                break;
        }
    }

    private async Task RebindFarmsDataGridAsync()
    {
        // Clearing the selection raises the change event, which nulls every edit field before the
        // grid reloads through ReadCommitmentItems.
        SelectedCommitment = null;

        if (CommitmentsListGrid is not null)
            await CommitmentsListGrid.RebindAsync();
    }

    public void OnSaleDateChanged()
    {
        DeliveryMonth = SaleDate;
        PayMonth = SaleDate;
    }

    /// <summary>
    /// Stores only the autocomplete item. SelectedFarmId is not changed here.
    /// </summary>
    public void FarmAutocompleteItemChanged(AutocompleteItemDto autocompleteDto)
    {
        SelectedFarm = autocompleteDto;
    }

    /// <summary>
    /// A null value clears every edit field.
    /// </summary>
    private void OnSelectedCommitmentChanged(CommitmentOutDto value)
    {
        SelectedElevatorId = value?.ElevatorId;
        SelectedDeliveryLocationId = value?.DeliveryLocationId;
        SelectedLocationId = value?.LocationId;
        OriginalLocationId = value?.LocationId;
        Bushels = value?.Bushels;
        OriginalBushels = value?.Bushels;
        Price = value?.Price;
        // Set before DeliveryMonth and PayMonth, because the SaleDate setter overwrites both. The
        // commitment's own delivery and pay dates therefore win.
        SaleDate = value?.SaleDate;
        DeliveryMonth = value?.DeliveryMonth;
        PayMonth = value?.PayDate;
    }

    private void OnSecurityIdChanged()
    {
        // Changing the security invalidates the chosen account.
        SelectedAccountId = 0;
    }

    private void OnOfficerIdChanged()
    {
        // Changing the officer invalidates the chosen account.
        SelectedAccountId = 0;
    }

    #endregion

    #region Helpers
    /// <summary>
    /// Loads nothing when the security or farm is missing, which leaves the previous list in place.
    /// The account id is passed even when it is 0.
    /// </summary>
    private async Task LoadInventories()
    {
        if (SecurityId is not null && SelectedFarmId is not null)
        {
            List<InventoryOutDto> inventories =
                (await _inventoryService.GetInventoriesList(SelectedAccountId, (int)SecurityId, (int)SelectedFarmId))
                .ToList();

            // Clear and re-add keep the same collection instance, so anything bound to it sees the
            // new items.
            Inventories.Clear();
            Inventories.AddRange(inventories);
        }
    }

    #endregion
}
