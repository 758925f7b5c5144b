/*
 * Renders the farms page: two dropdown filters for department and officer, a farm grid fed by the
 * injected view model, an export split button, delete and account-choice dialogs, and a modal
 * window for editing one farm. Filter values, row loading, filter clearing and deletion are
 * handled by the view model; this component only wires markup and events to it. The view model
 * gets a re-render callback in OnInitialized and the grid reference after the first render, so it
 * can refresh the page and the grid itself. Row view and edit actions come back from the grid
 * columns as untyped objects and are cast to FarmGridItemViewModel.
 */
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Features.Farms.Components;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.BlazorWasm.ViewModels.FarmsGrid;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Utilities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Telerik.Blazor.Common.Export.Excel;
using Telerik.Blazor.Components;
using System.Web;
using LorvoVel.BlazorWasm.Features.Components.Dialogs;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;

namespace LorvoVel.BlazorWasm.Features.Farms
{
    [Authorize(Policy = "CydeNexUser")]
    [Route("/farms")]
    public class FarmList : ComponentBase
    {
        /// <summary>
        /// Set by the component reference capture in BuildRenderTree, so it is null until the first
        /// render has finished.
        /// </summary>
        private NorroLin<FarmGridItemViewModel> _grid;
        /// <summary>
        /// Bound to the edit window's Visible parameter; changing it takes effect only once
        /// StateHasChanged re-renders the page.
        /// </summary>
        private bool _isAddEditFormVisible;
        private FarmCreateOrEdit _farmCreateOrEditView;
        private ConfirmationDialog DeleteConfirmationDialog { get; set; }
        private ChooseAccountDialog ChooseAccountDialog { get; set; }

        [Inject]
        private ILoaderAccessor LoaderAccessor { get; set; }

        [Inject]
        private IJSRuntime JsRuntime { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        [Inject]
        private FarmListViewModel ViewModel { get; set; }

        /// <summary>
        /// Id of the farm chosen for editing, passed to FarmCreateOrEdit as EntityId when the edit
        /// window renders.
        /// </summary>
        private int _farmId { get; set; }

        /// <summary>
        /// Account id of the farm chosen for editing, passed to FarmCreateOrEdit along with
        /// _farmId.
        /// </summary>
        private int _accountId { get; set; }

        /// <summary>
        /// Builds a new list on every read, and BuildRenderTree reads it on every render. Each
        /// Field is the member name ClassMembers.GetMemberName returns for the lambda, or an empty
        /// string if it returns null. The Title strings become the spreadsheet headers.
        /// </summary>
        public IList<ExcelExportableColumn> ExportColumns
        {
            get
            {
                return new List<ExcelExportableColumn>
                {
                    new ExcelExportableColumn() { Title = "Department", Field = ClassMembers.GetMemberName<FarmGridItemViewModel>(x => x.Dto.Account.Department.Name) ?? "" },
                    new ExcelExportableColumn() { Title = "Officer", Field = ClassMembers.GetMemberName<FarmGridItemViewModel>(x => x.Dto.FarmManager.Name) ?? ""},
                    new ExcelExportableColumn() { Title = "Account Short Name", Field = ClassMembers.GetMemberName<FarmGridItemViewModel>(x => x.Dto.Account.ShortName) ?? ""},
                    new ExcelExportableColumn() { Title = "Account Number", Field = ClassMembers.GetMemberName<FarmGridItemViewModel>(x => x.Dto.Account.InternalId) ?? ""},
                    new ExcelExportableColumn() { Title = "Farm Short Name", Field = ClassMembers.GetMemberName<FarmGridItemViewModel>(x => x.Dto.ShortName) ?? ""},
                    new ExcelExportableColumn() { Title = "Farm Number", Field = ClassMembers.GetMemberName<FarmGridItemViewModel>(x => x.Dto.InternalId) ?? ""},
                    new ExcelExportableColumn() { Title = "Tillable Acres", Field = ClassMembers.GetMemberName<FarmGridItemViewModel>(x => x.Dto.TillableAcres) ?? "", NumberFormat = "#,##0.0000"},
                    new ExcelExportableColumn() { Title = "Total Acres", Field = ClassMembers.GetMemberName<FarmGridItemViewModel>(x => x.Dto.TotalAcres) ?? "", NumberFormat = "#,##0.0000"},
                    new ExcelExportableColumn() { Title = "County", Field = ClassMembers.GetMemberName<FarmGridItemViewModel>(x => x.Dto.County) ?? ""},
                    new ExcelExportableColumn() { Title = "State", Field = ClassMembers.GetMemberName<FarmGridItemViewModel>(x => x.Dto.State.Name) ?? ""},
                    new ExcelExportableColumn() { Title = "Lease Renewal Date", Field = ClassMembers.GetMemberName<FarmGridItemViewModel>(x => x.LeaseRenewalDate) ?? "" },
                    new ExcelExportableColumn() { Title = "Has Primary Operator", Field = ClassMembers.GetMemberName<FarmGridItemViewModel>(x => x.HasPrimaryOperator) ?? "" },
                    new ExcelExportableColumn() { Title = "Primary Operator", Field = ClassMembers.GetMemberName<FarmGridItemViewModel>(x => x.OperatorName.OrganizationAndNameWithCommaInParentheses) ?? "" },
                    new ExcelExportableColumn() { Title = "Farm Class", Field = ClassMembers.GetMemberName<FarmGridItemViewModel>(x => x.FarmClass) ?? "" },
                    new ExcelExportableColumn() { Title = "FSA Number", Field = ClassMembers.GetMemberName<FarmGridItemViewModel>(x => x.Dto.AscsNumber) ?? ""},
                    new ExcelExportableColumn() { Title = "Value per Acre", Field = ClassMembers.GetMemberName<FarmGridItemViewModel>(x => x.ValuePerAcreString) ?? "" },
                    new ExcelExportableColumn() { Title = "Total Value", Field = ClassMembers.GetMemberName<FarmGridItemViewModel>(x => x.TotalValueString) ?? "" },
                    new ExcelExportableColumn() { Title = "Status", Field = ClassMembers.GetMemberName<FarmGridItemViewModel>(x => x.Dto.Status.Name) ?? ""},
                    new ExcelExportableColumn() { Title = "Notes", Field = ClassMembers.GetMemberName<FarmGridItemViewModel>(x => x.Dto.Notes) ?? ""},
                    new ExcelExportableColumn() { Title = "Date Opened", Field = ClassMembers.GetMemberName<FarmGridItemViewModel>(x => x.DateOpened) ?? ""},
                    new ExcelExportableColumn() { Title = "Date Closed", Field = ClassMembers.GetMemberName<FarmGridItemViewModel>(x => x.DateClosed) ?? ""},
                    new ExcelExportableColumn() { Title = "Why Open", Field = ClassMembers.GetMemberName<FarmGridItemViewModel>(x => x.Dto.OpenReason.Name) ?? ""},
                    new ExcelExportableColumn() { Title = "Why Closed", Field = ClassMembers.GetMemberName<FarmGridItemViewModel>(x => x.Dto.CloseReason.Name) ?? ""}
                };
            }
        }

        /// <summary>
        /// Sequence numbers are fixed literals so Blazor's diff can match each frame between
        /// renders. A frame added or moved needs its own number, not a renumbering of the existing
        /// ones.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "farm-list");
            builder.AddMarkupContent(2, "<h1>Farms</h1>");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "global-filters");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "global-filters-item");
            builder.AddContent(7, "Department");
            builder.OpenComponent<TelerikDropDownList<BankDto, int>>(8);
            // The departments list comes from the view model, so it is empty until
            // ViewModel.InitializeAsync fills it and the page re-renders.
            builder.AddAttribute(9, "Data", ViewModel.Departments);
            builder.AddAttribute(10, "Filterable", false);
            builder.AddAttribute(11, "DefaultText", "(All)");
            builder.AddAttribute(12, "TextField", "Name");
            builder.AddAttribute(13, "ValueField", "Id");
            // OnChange runs the view model's shared filter action, which both dropdowns use, after
            // ValueChanged has stored the new selection.
            builder.AddAttribute(14, "OnChange", EventCallback.Factory.Create<object>(this, ViewModel.GlobalFilterChangedAction));
            builder.AddAttribute(15, "Value", ViewModel.SelectedDepartment);
            // Value, ValueChanged and ValueExpression together make up the same two-way binding
            // that @bind-Value would produce for SelectedDepartment.
            builder.AddAttribute(16, "ValueChanged", EventCallback.Factory.Create<int>(this, (int value) => ViewModel.SelectedDepartment = value));
            builder.AddAttribute(17, "ValueExpression", (Expression<Func<int>>)(() => ViewModel.SelectedDepartment));
            builder.AddAttribute(18, "DropDownListSettings", (RenderFragment)(settingsBuilder =>
            {
                settingsBuilder.OpenComponent<DropDownListPopupSettings>(19);
                // Lets the popup size itself to its items instead of a fixed height.
                settingsBuilder.AddAttribute(20, "Height", "auto");
                settingsBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "global-filters-item");
            builder.AddContent(23, "Officer");
            builder.OpenComponent<TelerikDropDownList<UserOutDto, int>>(24);
            // Same binding as the department dropdown, but on SelectedOfficer.
            builder.AddAttribute(25, "Data", ViewModel.Officers);
            builder.AddAttribute(26, "Filterable", false);
            builder.AddAttribute(27, "DefaultText", "(All)");
            builder.AddAttribute(28, "TextField", "Name");
            builder.AddAttribute(29, "ValueField", "Id");
            builder.AddAttribute(30, "OnChange", EventCallback.Factory.Create<object>(this, ViewModel.GlobalFilterChangedAction));
            builder.AddAttribute(31, "Value", ViewModel.SelectedOfficer);
            builder.AddAttribute(32, "ValueChanged", EventCallback.Factory.Create<int>(this, (int value) => ViewModel.SelectedOfficer = value));
            builder.AddAttribute(33, "ValueExpression", (Expression<Func<int>>)(() => ViewModel.SelectedOfficer));
            builder.AddAttribute(34, "DropDownListSettings", (RenderFragment)(settingsBuilder =>
            {
                settingsBuilder.OpenComponent<DropDownListPopupSettings>(35);
                settingsBuilder.AddAttribute(36, "Height", "auto");
                settingsBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            // The Clear Filters link appears only while the view model reports an active filter.
            // Its sequence numbers, 37 to 44, are used only inside this branch, so removing it
            // does not shift the frames that follow.
            if (ViewModel.HasActiveFilters)
            {
                builder.OpenElement(37, "div");
                builder.AddAttribute(38, "class", "clear-all-container");
                builder.OpenElement(39, "a");
                builder.AddAttribute(40, "class", "general-link");
                builder.AddAttribute(41, "href", "");
                builder.AddAttribute(42, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.ClearAllFiltersAction));
                // Stops the empty href from navigating, so only ClearAllFiltersAction runs on
                // click.
                builder.AddEventPreventDefaultAttribute(43, "onclick", true);
                builder.AddContent(44, "Clear Filters");
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();

            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "farm-list-container");
            builder.OpenComponent<NorroLin<FarmGridItemViewModel>>(47);
            builder.AddAttribute(48, "HasEmptyStateTemplate", false);
            // The grid gets its rows through the view model's read action, so paging, sorting and
            // filter state are resolved there.
            builder.AddAttribute(49, "OnReadItems", ViewModel.ReadItemsAction);
            builder.AddAttribute(50, "ExportColumns", ExportColumns);
            // The file name holds the local date in yyyy-MM-dd form, taken at render time, so a
            // page left open overnight keeps the older date until it re-renders.
            builder.AddAttribute(51, "SpreadsheetExportFileName", "farms_" + DateTime.Now.ToString("yyyy-MM-dd"));
            builder.AddAttribute(52, "Columns", (RenderFragment)(columnsBuilder =>
            {
                columnsBuilder.OpenComponent<FarmsGridColumns>(53);
                // The column component reports edit, delete and view clicks through these three
                // callbacks, each taking the row as an object.
                columnsBuilder.AddAttribute(54, "OnItemEdit", new Action<object>(OnItemEditAsync));
                columnsBuilder.AddAttribute(55, "OnItemDeleteAsync", new Action<object>(OnItemDelete));
                columnsBuilder.AddAttribute(56, "OnItemView", new Action<object>(OnItemViewAsync));
                columnsBuilder.CloseComponent();
            }));
            // The grid reference is captured here but handed to the view model only in
            // OnAfterRender, because the capture runs during rendering.
            builder.AddComponentReferenceCapture(57, component => _grid = (NorroLin<FarmGridItemViewModel>)component);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(58, "div");
            builder.AddAttribute(59, "class", "farm-list-footer");
            builder.OpenComponent<TelerikSplitButton>(60);
            // Clicking the main part of the split button and choosing the first menu item both
            // start the Excel export.
            builder.AddAttribute(61, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, TriggerExcelExport));
            builder.AddAttribute(62, "Rounded", "full");
            builder.AddAttribute(63, "Class", "primary-transparent");
            builder.AddAttribute(64, "SplitButtonContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.AddContent(65, "Export");
            }));
            builder.AddAttribute(66, "SplitButtonItems", (RenderFragment)(itemsBuilder =>
            {
                itemsBuilder.OpenComponent<SplitButtonItem>(67);
                itemsBuilder.AddAttribute(68, "Icon", "file-excel");
                itemsBuilder.AddAttribute(69, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, TriggerExcelExport));
                itemsBuilder.AddAttribute(70, "ChildContent", (RenderFragment)(itemBuilder =>
                {
                    itemBuilder.AddContent(71, "Export to Excel");
                }));
                itemsBuilder.CloseComponent();

                itemsBuilder.OpenComponent<SplitButtonItem>(72);
                itemsBuilder.AddAttribute(73, "Icon", "file-csv");
                itemsBuilder.AddAttribute(74, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, TriggerCsvExport));
                itemsBuilder.AddAttribute(75, "ChildContent", (RenderFragment)(itemBuilder =>
                {
                    itemBuilder.AddContent(76, "Export to CSV");
                }));
                itemsBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenComponent<ConfirmationDialog>(77);
            // The dialog reference is captured so OnItemDelete can call Show on it; it is null
            // until the first render completes.
            builder.AddComponentReferenceCapture(78, component => DeleteConfirmationDialog = (ConfirmationDialog)component);
            builder.CloseComponent();

            builder.OpenComponent<ChooseAccountDialog>(79);
            // Captured for OnNewFarm, which calls Show on this dialog.
            builder.AddComponentReferenceCapture(80, component => ChooseAccountDialog = (ChooseAccountDialog)component);
            builder.CloseComponent();

            builder.OpenComponent<TelerikWindow>(81);
            builder.AddAttribute(82, "Width", "600px");
            builder.AddAttribute(83, "Centered", true);
            builder.AddAttribute(84, "Modal", true);
            builder.AddAttribute(85, "Draggable", false);
            builder.AddAttribute(86, "Resizable", false);
            builder.AddAttribute(87, "Height", "calc(100% - 200px)");
            // VisibleChanged routes the window's own Close action through
            // OnAddFarmModalVisibleChanged, keeping _isAddEditFormVisible in step with the window.
            builder.AddAttribute(88, "Visible", _isAddEditFormVisible);
            builder.AddAttribute(89, "VisibleChanged", EventCallback.Factory.Create<bool>(this, OnAddFarmModalVisibleChanged));
            builder.AddAttribute(90, "WindowTitle", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddMarkupContent(91, "<span>Edit Farm</span>");
            }));
            builder.AddAttribute(92, "WindowActions", (RenderFragment)(actionsBuilder =>
            {
                actionsBuilder.OpenComponent<WindowAction>(93);
                actionsBuilder.AddAttribute(94, "Name", "Close");
                actionsBuilder.CloseComponent();
            }));
            builder.AddAttribute(95, "WindowContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenComponent<FarmCreateOrEdit>(96);
                contentBuilder.AddAttribute(97, "IsEdit", true);
                // The edit form receives the ids stored by OnItemEditAsync when this fragment
                // renders, so they must be set before the window is shown.
                contentBuilder.AddAttribute(98, "EntityId", (int?)_farmId);
                contentBuilder.AddAttribute(99, "AccountId", _accountId);
                contentBuilder.AddAttribute(100, "OnClose", new Action(OnCancel));
                // Starts the grid rebind and returns without waiting for it, since OnSave takes a
                // plain Action.
                contentBuilder.AddAttribute(101, "OnSave", new Action(() => OnFarmAddedAsync().ConfigureAwait(false)));
                contentBuilder.AddComponentReferenceCapture(102, component => _farmCreateOrEditView = (FarmCreateOrEdit)component);
                contentBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            // Loads the view model's data, such as the dropdown lists. Blazor re-renders after
            // this task completes.
            await ViewModel.InitializeAsync();
        }

        protected override void OnInitialized()
        {
            // OnInitialized runs before OnInitializedAsync, so the view model already has this
            // callback and can request a re-render while InitializeAsync runs.
            ViewModel.StateHasChanged = StateHasChanged;
        }

        protected override void OnAfterRender(bool firstRender)
        {
            // Only the first render hands over the grid. Later renders keep the same component
            // instance, so there is no need to assign it again.
            if (firstRender)
            {
                ViewModel.Grid = _grid;
            }
        }

        private void OnItemDelete(object item)
        {
            // The grid passes rows as object. The cast yields null for any other type, and the
            // message below would then fail on farm.Dto.
            var farm = item as FarmGridItemViewModel;

            // Show takes a title, a message, the confirm callback, and the labels for the confirm
            // and cancel buttons. The view model's delete action runs only if the user confirms.
            DeleteConfirmationDialog.Show("Remove Farm?",
                "Are you sure you want to Remove " + farm.Dto.ShortName + "? This action cannot be undone.",
                () => {
                    ViewModel.OnItemDeleteAction(farm);
                    return Task.CompletedTask;
                },
                "Delete",
                "Cancel");
        }

        /// <summary>
        /// Asks for an account, then navigates to that account's farm edit page. The current
        /// relative URL, URL-encoded, goes along as callbackUrl so the target page can link back
        /// here.
        /// </summary>
        private void OnNewFarm()
        {
            ChooseAccountDialog.Show("Select an account to add farms", (accountId) =>
            {
                // Encoding keeps any query string of the current route from mixing with the new
                // URL's query.
                var currentUrl = HttpUtility.UrlEncode(NavigationManager.GetRelativeRouteUrl());

                NavigationManager.NavigateTo($"/account/{accountId}/edit/farms?callbackUrl={currentUrl}");
            });
        }

        private void OnCancel()
        {
            // Closes the edit window the same way the window's own Close action does.
            OnAddFarmModalVisibleChanged(false);
        }

        private void OnAddFarmModalVisibleChanged(bool isVisible)
        {
            _isAddEditFormVisible = isVisible;
            // Forces a re-render so the window's Visible parameter picks up the new flag outside
            // the normal event flow, for example when called from the form's OnClose.
            StateHasChanged();
        }
   
        /// <summary>
        /// Opens the farm section of the owning account's review page, passing the encoded current
        /// route as callbackUrl.
        /// </summary>
        public void OnItemViewAsync(object item)
        {
            var farm = item as FarmGridItemViewModel;
            var currentUrl = HttpUtility.UrlEncode(NavigationManager.GetRelativeRouteUrl());

            // The null-conditional access means a row that is not a FarmGridItemViewModel gives an
            // empty account segment instead of throwing.
            NavigationManager.NavigateTo($"/account/{farm?.Dto.AccountId}/edit/review?section=farm&callbackUrl={currentUrl}");
        }

        public void OnItemEditAsync(object item)
        {
            var farm = item as FarmGridItemViewModel;

            // Both ids are stored before the window opens, because the re-render that shows it is
            // the one that passes them to FarmCreateOrEdit.
            _farmId = farm.Dto.Id;
            _accountId = farm.Dto.AccountId;
            OnAddFarmModalVisibleChanged(true);
        }

        private async Task OnFarmAddedAsync()
        {
             // Reloads the grid rows through its OnReadItems action so the saved farm's changes
             // appear.
             await _grid.RebindAsync();
        }

        private async Task TriggerCsvExport()
        {
            // Shows the page loader before export starts. Nothing in this component hides it
            // again.
            LoaderAccessor.Loader.Show("");

            var elementSelector = ".norrolin-export-csv-button";
            // Calls the JavaScript function clickButton with a CSS selector, letting a page-side
            // script click the element that starts the CSV export.
            await JsRuntime.InvokeVoidAsync("clickButton", elementSelector);
        }

        private async Task TriggerExcelExport()
        {
            LoaderAccessor.Loader.Show("");

            // Same as the CSV path, but the selector points at the element that starts the Excel
            // export.
            var elementSelector = ".norrolin-export-excel-button";
            await JsRuntime.InvokeVoidAsync("clickButton", elementSelector);
        }
    }
}
