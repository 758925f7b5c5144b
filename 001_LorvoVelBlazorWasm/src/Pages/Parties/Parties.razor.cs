/*
 * Runs the parties list page: the grid's OnRead callback (ReadItems) turns the grid's paging,
 * sorting and column filters into a SearchRequest, adds the page-level department, officer,
 * account and project filters, and wraps each returned DTO in a PartyViewModel. Those four filters
 * are properties that raise PropertyChanged, and once initialization ends, PropertyChangedHandler
 * clears the filters that depend on them and rebinds the grid at page one. The first read also
 * loads the current user and defaults the department and, for managers, the officer. Add and edit
 * share one modal built by the factory, and exports swap in a fixed column list and show a loader
 * until the grid reports completion.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Annotations;
using LorvoVel.BlazorWasm.Factories;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Shared.Components.ContextMenu;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;
using LorvoVel.BlazorWasm.Shared.Components.Filters;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.BlazorWasm.ViewModels.Parties;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Queries;
using LorvoVel.Shared.Utilities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Telerik.Blazor;
using Telerik.Blazor.Common.Export.Excel;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;

namespace LorvoVel.BlazorWasm.Pages.Parties;

[Authorize(Policy = "CydeNexUser")]
[Route("/parties")]
[Route("/parties/add")]
public partial class Parties : INotifyPropertyChanged
{
    #region Fields

    [Inject] IAuthorizationService AuthorizationService { get; set; }

    [Inject] IJSRuntime JsRuntime { get; set; }

    [Inject] NavigationManager NavigationManager { get; set; }

    [CascadingParameter] public DialogFactory Dialogs { get; set; }

    [Inject] PartyCreateOrEditViewModelFactory PartyCreateOrEditViewModelFactory { get; set; }

    [Inject] private UsersService _usersService { get; set; }

    [Inject] private LookupService LookupService { get; set; }

    [CascadingParameter] public ErrorHandler ErrorHandler { get; set; }

    [Inject] private OrgService OrgService { get; set; }

    [Inject] private NamedPartyService NamedPartyService { get; set; }

    [Inject] private ILoaderAccessor LoaderAccessor { get; set; }

    private TelerikGrid<PartyViewModel> Grid { get; set; }

    /// <summary>
    /// Bound to the grid's PageSize, so a size picked in the pager survives re-renders; the default
    /// 10 matches the first entry of PageSizes.
    /// </summary>
    private int _pageSize = 10;

    private bool _showAddPartyModal;

    private List<ContextMenuItem> ContextMenuActions { get; set; }

    private ConfirmationDialog DeleteConfirmationDialog { get; set; }

    /// <summary>
    /// Stays null until the first grid read, and ReadItems uses that null to run its one-time setup
    /// of the current user's defaults.
    /// </summary>
    private UserOutDto _currentUser;

    private IEnumerable<LookupDto> _vendorTypes;

    private IEnumerable<LookupDto> _statuses;

    private IEnumerable<TaxFlagDto> _taxFlags;

    private bool HasActiveFilters { get; set; }

    private int? _departmentId;

    private int? _officerId;

    /// <summary>
    /// Account and project use 0 for "no filter", while department and officer use null, and
    /// AppendGlobalFilters tests each in that form.
    /// </summary>
    private int _accountId;

    private int _projectId;

    public string ExportFileName => $"named-parties_{DateTime.Now.ToString("yyyy-MM-dd")}";

    #endregion



    #region Properties

    public PartyCreateOrEditViewModel Party { get; set; }

    public IEnumerable<BankDto> Departments { get; private set; } = new List<BankDto>();

    public int? DepartmentId
    {
        get => _departmentId;
        set
        {
            _departmentId = value;
            OnPropertyChanged();
        }
    }

    public int? OfficerId
    {
        get => _officerId;
        set
        {
            _officerId = value;
            OnPropertyChanged();
        }
    }

    public int AccountId
    {
        get => _accountId;
        set
        {
            _accountId = value;
            OnPropertyChanged();
        }
    }

    public int ProjectId
    {
        get => _projectId;
        set
        {
            _projectId = value;
            OnPropertyChanged();
        }
    }

    private ObservableCollection<UserOutDto> Officers { get; set; } = new();

    private List<LookupWithEnableDto> Projects { get; set; } = new();

    /// <summary>
    /// Telerik's pager lists a null entry as an option to show all rows, next to the 10 and 20
    /// sizes.
    /// </summary>
    private List<int?> PageSizes { get; } = new() { 10, 20, null };

    /// <summary>
    /// Built anew on every read. The order of the list is the column order in both Excel and CSV
    /// files, and these titles replace the grid's visible columns when exporting.
    /// </summary>
    public IList<ExcelExportableColumn> ExportColumns
    {
        get
        {
            var result = new List<ExcelExportableColumn>
            {
                new()
                {
                    // The ?? "" keeps Field non-null if GetMemberName gives null for an
                    // expression.
                    Title = "Party Type",
                    Field = ClassMembers.GetMemberName<PartyViewModel>(x =>
                        x.VendorTypesString) ?? ""
                },
                new()
                {
                    Title = "Entity Name",
                    Field = ClassMembers.GetMemberName<PartyViewModel>(x =>
                        x.Dto.OrgName) ?? ""
                },
                new()
                {
                    Title = "Last Name",
                    Field = ClassMembers.GetMemberName<PartyViewModel>(x => x.Dto.LastName) ?? ""
                },
                new()
                {
                    Title = "First Name",
                    Field = ClassMembers.GetMemberName<PartyViewModel>(x =>
                        x.Dto.FirstName) ?? ""
                },
                new()
                {
                    Title = "Short Name",
                    Field = ClassMembers.GetMemberName<PartyViewModel>(x => x.Dto.ShortName) ?? ""
                },
                new()
                {
                    Title = "Mobile Phone",
                    Field = ClassMembers.GetMemberName<PartyViewModel>(x =>
                        x.MobilePhone) ?? ""
                },
                new()
                {
                    Title = "Business Phone",
                    Field = ClassMembers.GetMemberName<PartyViewModel>(x =>
                        x.BusinessPhone) ?? ""
                },
                new()
                {
                    Title = "Home Phone",
                    Field = ClassMembers.GetMemberName<PartyViewModel>(x => x.HomePhone) ?? ""
                },
                new()
                {
                    Title = "Fax Number",
                    Field = ClassMembers.GetMemberName<PartyViewModel>(x => x.FaxNumber) ?? ""
                },
                new()
                {
                    Title = "Email Address",
                    Field = ClassMembers.GetMemberName<PartyViewModel>(x => x.Dto.Email) ?? ""
                },
                new()
                {
                    Title = "Address 1",
                    Field = ClassMembers.GetMemberName<PartyViewModel>(x =>
                        x.Dto.Address.AddressLine1) ?? ""
                },
                new()
                {
                    Title = "Address 2",
                    Field = ClassMembers.GetMemberName<PartyViewModel>(x =>
                        x.Dto.Address.AddressLine2) ?? ""
                },
                new()
                {
                    Title = "Address 3",
                    Field = ClassMembers.GetMemberName<PartyViewModel>(x =>
                        x.Dto.Address.AddressLine3) ?? ""
                },
                new()
                {
                    Title = "Country",
                    Field = ClassMembers.GetMemberName<PartyViewModel>(x =>
                        x.Dto.Address.Country) ?? ""
                },
                new()
                {
                    Title = "City",
                    Field = ClassMembers.GetMemberName<PartyViewModel>(x => x.Dto.Address.City) ?? ""
                },
                new()
                {
                    Title = "State",
                    Field = ClassMembers.GetMemberName<PartyViewModel>(x =>
                        x.Dto.Address.State.Name) ?? ""
                },
                new()
                {
                    Title = "Province",
                    Field = ClassMembers.GetMemberName<PartyViewModel>(x =>
                        x.Dto.Address.Province) ?? ""
                },
                new()
                {
                    Title = "Zip",
                    Field = ClassMembers.GetMemberName<PartyViewModel>(x =>
                        x.ZipCode) ?? ""
                },
                new()
                {
                    Title = "Postal Code",
                    Field = ClassMembers.GetMemberName<PartyViewModel>(x =>
                        x.Dto.Address.PostalCode) ?? ""
                },
                new()
                {
                    Title = "Tax ID",
                    Field = ClassMembers.GetMemberName<PartyViewModel>(x =>
                        x.TaxIdMasked) ?? ""
                },
                new()
                {
                    Title = "1099 Req'd",
                    Field = ClassMembers.GetMemberName<PartyViewModel>(x =>
                        x.M1099) ?? ""
                },
                new()
                {
                    Title = "Status",
                    Field = ClassMembers.GetMemberName<PartyViewModel>(x =>
                        x.Status.Name) ?? ""
                },
                new()
                {
                    Title = "Notes",
                    Field = ClassMembers.GetMemberName<PartyViewModel>(x =>
                        x.Notes) ?? ""
                },
                new()
                {
                    Title = "Date of Birth",
                    Field = ClassMembers.GetMemberName<PartyViewModel>(x => x.DateOfBirth) ?? ""
                },
                new()
                {
                    Title = "Date of Death",
                    Field = ClassMembers.GetMemberName<PartyViewModel>(x => x.DateDeceased) ?? ""
                },
            };


            return result;
        }
    }

    public bool IsInitialized { get; set; } = false;

    #endregion

    #region INotifyPropertyChanged

    public event PropertyChangedEventHandler PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion

    #region Lifecycle Events

    protected override async Task OnInitializedAsync()
    {
        // The services get the cascaded error handler before their first call here, so their
        // failures go through it.
        NamedPartyService.ErrorHandler = ErrorHandler;
        OrgService.ErrorHandler = ErrorHandler;
        var partyStates = await NamedPartyService.GetPartyTypeAsync();

        // A null result leaves TypesList as an empty list, so the Type column's check-box filter
        // still has data to bind.
        TypesList = partyStates?.Select(x =>
        {
            return new NamedPartyType(x);
        })
            .ToList() ?? new();
        
        var lookups = await LookupService.GetLookupsAsync();
        _vendorTypes = lookups.VendorTypes;
        _statuses = lookups.PartyStatuses;
        _taxFlags = lookups.TaxFlags;

        Projects = lookups.Projects.ToList();

        var banks = await OrgService.GetBanksAsync();
        // A null bank list keeps the empty default, so the department drop-down still renders with
        // only "(All)".
        Departments = banks ?? Departments;

        // Each action receives the row item from the ContextMenu component and casts it back to
        // PartyViewModel.
        ContextMenuActions = new List<ContextMenuItem>
            {
                new()
                {
                    Text = "View Profile", Action = ViewProfileAsync
                },
                new()
                {
                    Text = "Edit", Action = OnItemEditAsync
                },
                new()
                {
                    Text = "Delete", Action = OnItemDeleteAsync
                },
            };

        // Subscribing only after the lookups load means filter changes made before this point do
        // not reach PropertyChangedHandler and do not rebind.
        PropertyChanged += PropertyChangedHandler;
        IsInitialized = true;
    }
    /// <summary>
    /// Keeps the filter hierarchy consistent: a new department clears the officer and account, and
    /// a new officer clears the account. Dependent values are reset through their fields, which
    /// raises no event, or through the OfficerId property, which does. Setting OfficerId to null
    /// runs this handler again for OfficerId, so a department change rebinds once inside that
    /// nested call and again after the officer list reload starts.
    /// </summary>
    private void PropertyChangedHandler(object sender, PropertyChangedEventArgs args)
    {
        switch (args.PropertyName)
        {
            case nameof(DepartmentId):
                _accountId = 0;
                OfficerId = null;
                // The returned task is not awaited, so the rebind below starts while the officer
                // drop-down list is still loading.
                UpdateOfficersList();
                GlobalFilterChanged("");
                break;

            case nameof(OfficerId):
                _accountId = 0;
                GlobalFilterChanged("");
                break;

            case nameof(AccountId):
                GlobalFilterChanged("");
                break;

            case nameof(ProjectId):
                GlobalFilterChanged("");
                break;
        }
    }

    /// <summary>
    /// Called by the grid for every page, sort, filter change and Rebind. Example: on page 2 with
    /// size 10, the grid's request becomes a SearchRequest, the global filters are added, and the
    /// result's Items fill the page while TotalItemCount drives the pager.
    /// </summary>
    private async Task ReadItems(GridReadEventArgs args)
    {


        if (_currentUser == null)
        {
            // The officer list is loaded before DepartmentId is set here, so this first call asks
            // for all managers.
            await UpdateOfficersList();
            _currentUser = await _usersService.GetCurrentUser();
            // These assignments go through the property setters, so if PropertyChangedHandler is
            // already subscribed, each one raises PropertyChanged and starts its own rebind.
            DepartmentId = _currentUser.Department.Id;
            if (_currentUser.UserGroup.Name == "Manager")
            {
                OfficerId = _currentUser.Id;
            }
        }

        var searchRequest = args.Request.ToSearchRequest();
        AppendGlobalFilters(searchRequest);

        // This is computed after the global filters are added, so choosing only a department or
        // project is enough to show the "Clear Filters" link.
        HasActiveFilters = searchRequest.Filters is not null && searchRequest.Filters.Any();
        
        var result = await NamedPartyService.SearchAsync(searchRequest);

        // Lookups are read again on every page, so the view models get the current vendor types
        // and tax flags.
        _vendorTypes = (await LookupService.GetLookupsAsync()).VendorTypes;
        _taxFlags = (await LookupService.GetLookupsAsync()).TaxFlags;
        
        args.Data = result.Items.Select(d => new PartyViewModel(d,_taxFlags));
        args.Total = result.TotalItemCount;
    }

    private void OnPageSizeChanged(int newPageSize)
    {
        _pageSize = newPageSize;
    }
    #endregion

    #region Delete Actions

    /// <summary>
    /// Deletion happens only in the dialog's confirm callback. Cancel does nothing, and confirm
    /// deletes by the DTO's id and then reloads the current page.
    /// </summary>
    private void OnItemDeleteAsync(object item)
    {
        var party = item as PartyViewModel;
        DeleteConfirmationDialog.Show("Delete Party?",
            $"Are you sure you want to delete {party.PartyName.OrganizationOrNameWithComma}? This action cannot be undone.",
            async () =>
            {
                var partyId = party!.Dto.Id;
                await NamedPartyService.DeleteAsync(partyId);

                Rebind();
            }, "Delete", "Cancel");
    }

    private List<NamedPartyType> TypesList { get; set; }
    #endregion

    #region Filters
    /// <summary>
    /// Wraps each party type DTO in a Type property, which is the Field the Type column's check-box
    /// filter reads.
    /// </summary>
    public class NamedPartyType
    {
        public NamedPartyType(NamedPartyTypeDto type)
        {
            Type = type;
        }

        public NamedPartyTypeDto Type { get; }
    }

    /// <summary>
    /// Fills the officer drop-down: with no department it lists every "Manager" user, otherwise
    /// only managers in that department. The collection is cleared and refilled in place, so the
    /// drop-down's bound instance stays the same.
    /// </summary>
    private async Task UpdateOfficersList()
    {
        var resultDto = !DepartmentId.HasValue ?
            await _usersService.GetUsersAsync("Manager") :
            await _usersService.GetUsersAsync(DepartmentId.Value, "Manager");
        Officers.Clear();
        Officers.AddRange(resultDto);
    }
    #endregion

    #region Grid

    /// <summary>
    /// Grid.Rebind calls ReadItems again with the grid's current state. The create/edit form also
    /// calls it through OnSave, so the list reflects the saved party.
    /// </summary>
    private void Rebind()
    {
        Grid.Rebind();
        StateHasChanged();
    }

    private async void OnAddPartyClicked()
    {
        // Party must be replaced before the modal opens, because the window and the
        // PartyCreateOrEdit form both bind to it.
        Party = await PartyCreateOrEditViewModelFactory.CreatePartyCreateViewModelAsync(ErrorHandler);

        OnAddPartyModalVisibleChanged(true);
    }

    private void OnAddPartyModalVisibleChanged(bool isVisible)
    {
        _showAddPartyModal = isVisible;
        // Both addresses are routes of this component, so the modal's state shows in the URL
        // without leaving the page. Editing also uses "/parties/add".
        NavigationManager.NavigateTo(isVisible ? "/parties/add" : "/parties", false);
        StateHasChanged();
    }

    private void OnAddPartyCancel()
    {
        OnAddPartyModalVisibleChanged(false);
    }

    private async void OnItemEditAsync(object item)
    {
        // Anything other than a PartyViewModel is ignored, so the modal opens only for a real row.
        if (!(item is PartyViewModel user)) return;

        Party = await PartyCreateOrEditViewModelFactory.CreatePartyEditViewModelAsync(user.Dto, ErrorHandler);
        OnAddPartyModalVisibleChanged(true);
    }

    private void ViewProfileAsync(object item)
    {
        var id = (item as PartyViewModel).Dto.Id;
        NavigationManager.NavigateTo($"/party/{id}", false);
    }

    /// <summary>
    /// The argument is ignored. Going back to page 1 keeps the grid from asking for a page past the
    /// end of a narrower result.
    /// </summary>
    private void GlobalFilterChanged(object theUserInput)
    {
        Grid.CurrentPage = 1;
        Rebind();
        StateHasChanged();
    }

    /// <summary>
    /// Writes the backing fields directly, so no PropertyChanged fires and the grid rebinds once at
    /// the end instead of once per filter. Each column filter is emptied in place, leaving its
    /// descriptor in the grid state.
    /// </summary>
    private async void ClearAllFilters()
    {
        _departmentId = null;
        _projectId = 0;
        _officerId = null;
        _accountId = 0;
        var state = Grid.GetState();
        foreach (var filter in state.FilterDescriptors)
        {
            (filter as CompositeFilterDescriptor)!.FilterDescriptors.Clear();
        }
        await Grid.SetStateAsync(state);

        Rebind();
    }

    private Task OnExcelBeforeExport(GridBeforeExcelExportEventArgs args)
    {
        return OnBeforeSpreadsheetExport(args);
    }

    private Task OnBeforeCsvExport(GridBeforeCsvExportEventArgs args)
    {
        return OnBeforeSpreadsheetExport(args);
    }

    /// <summary>
    /// Shared by the Excel and CSV handlers, since both event types derive from this base. With
    /// AllPages set in the markup, every matching row is exported, but only with the ExportColumns
    /// fields.
    /// </summary>
    private Task OnBeforeSpreadsheetExport(Telerik.Blazor.Components.Grid.GridBeforeSpreadsheetExportEventArgs args)
    {
        if (ExportColumns != null)
        {
            args.Columns.Clear();
            // The ExportColumns list contains the columns that will be exported, no other columns
            args.Columns = ExportColumns.ToList();
        }

        return Task.CompletedTask;
    }
    #endregion

    #region Global Filters

    /// <summary>
    /// A filter is added only for a value that is set (non-null ids, non-zero account and project).
    /// Department matches with "eq" and the others with "contains". If the request has no Filters
    /// list, the ?. skips all four without error.
    /// </summary>
    private void AppendGlobalFilters(SearchRequest request)
    {
        if (request is null)
        {
            throw new ArgumentNullException(nameof(request));
        }

        if (DepartmentId.HasValue)
        {
            request.Filters?.Add(new QueryFilter("DepartmentId", "eq", DepartmentId));
        }

        if (OfficerId.HasValue)
        {
            request.Filters?.Add(new QueryFilter("OfficerId", "contains", OfficerId));
        }

        if (AccountId != 0)
        {
            request.Filters?.Add(new QueryFilter("AccountId", "contains", AccountId));
        }

        if (ProjectId != 0)
        {
            request.Filters?.Add(new QueryFilter("ProjectId", "contains", ProjectId));
        }
    }

    #endregion

    #region Exports
    /// <summary>
    /// The loader is shown first and hidden only in OnCSVAfterExport. The JavaScript helper
    /// "clickButton" clicks the grid's toolbar command button that carries this CSS class, which
    /// starts the grid's own export.
    /// </summary>
    private async Task TriggerCsvExport()
    {
        LoaderAccessor.Loader.Show("");
        var selector = ".norrolin-export-csv-button";
        await JsRuntime.InvokeVoidAsync("clickButton", selector);
    }

    /// <summary>
    /// Same path as the CSV export, but through the Excel toolbar button, with the loader closed by
    /// OnExcelAfterExport.
    /// </summary>
    private async Task TriggerExcelExport()
    {
        LoaderAccessor.Loader.Show("");
        var selector = ".norrolin-export-excel-button";
        await JsRuntime.InvokeVoidAsync("clickButton", selector);
    }

    /// <summary>
    /// Runs after the grid finishes the export and hides the loader that TriggerExcelExport showed.
    /// </summary>
    private async Task OnExcelAfterExport(GridAfterExcelExportEventArgs args)
    {
        LoaderAccessor.Loader.Hide();
    }
    /// <summary>
    /// Closes the loader that TriggerCsvExport showed once the CSV file is produced.
    /// </summary>
    private async Task OnCSVAfterExport(GridAfterCsvExportEventArgs args)
    {
        LoaderAccessor.Loader.Hide();
    }
    #endregion
}
