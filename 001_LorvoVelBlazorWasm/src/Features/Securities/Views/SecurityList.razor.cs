/*
 * Builds the securities page by hand as a render tree: a loader, a department filter, the
 * securities grid, an export and add footer, a delete confirmation dialog and a modal add/edit
 * window. Most state and behaviour live in the injected SecurityListViewModel, and the component
 * binds its properties and wires its callbacks into the Telerik and grid components. Data loads
 * through the view model during initialization. After the first render, the component hands the
 * view model the grid, the dialog and StateHasChanged so the view model can drive refreshes and
 * dialogs itself. The export buttons run the grid's own export buttons through JavaScript interop.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using BlazorDownloadFile;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using AutoMapper;
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Features.Securities.Components;
using LorvoVel.BlazorWasm.Features.Securities.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Utilities;
using Telerik.Blazor.Common.Export.Excel;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Securities.Views
{
    /// <summary>
    /// Only callers that satisfy the named authorization policy can reach this page at /securities.
    /// </summary>
    [Authorize(Policy = "CydeNexUser")]
    [Route("/securities")]
    public class SecurityList : ComponentBase
    {
        /// <summary>
        /// Set by the reference capture on the grid while rendering, so it is only usable after the
        /// first render completes. OnAfterRender then hands it to the view model.
        /// </summary>
        private NorroLin<SecurityGridItemViewModel> _grid = default!;

        [Inject] private ILoaderAccessor LoaderAccessor { get; set; } = default!;
        [Inject] private IJSRuntime JsRuntime { get; set; } = default!;
        [Inject] private SecurityListViewModel ViewModel { get; set; } = default!;
        /// <summary>
        /// This is not injected. The reference capture on the ConfirmationDialog component fills it
        /// in during rendering.
        /// </summary>
        private ConfirmationDialog DeleteConfirmationDialog { get; set; } = default!;

        /// <summary>
        /// A new list is built on every read, and BuildRenderTree reads it on each render. Each
        /// Field is the member name resolved from the lambda, falling back to an empty string when
        /// resolution returns null. Title is the column header text used in the export.
        /// </summary>
        public IList<ExcelExportableColumn> ExportColumns => new List<ExcelExportableColumn>
        {
            new()
            {
                Title = "Department",
                Field = ClassMembers.GetMemberName<SecurityGridItemViewModel>(x => x.Dto.Department.Name) ?? ""
            },
            new() {
                Title = "Security Id",
                Field = ClassMembers.GetMemberName<SecurityGridItemViewModel>(x => x.InternalId) ?? ""
            },
            new() {
                Title = "Security Name",
                Field = ClassMembers.GetMemberName<SecurityGridItemViewModel>(x => x.Name) ?? ""
            },
            new() {
                Title = "Security Type",
                Field = ClassMembers.GetMemberName<SecurityGridItemViewModel>(x => x.Dto.Type.Name) ?? ""
            },
            new() {
                Title = "GL Account Number",
                Field = ClassMembers.GetMemberName<SecurityGridItemViewModel>(x => x.GLAccount.Number) ?? ""
            },
            new() {
                Title = "GL Account Name",
                Field = ClassMembers.GetMemberName<SecurityGridItemViewModel>(x => x.GLAccount.Name) ?? ""
            },
            new() {
                Title = "Income GL Account Number",
                Field = ClassMembers.GetMemberName<SecurityGridItemViewModel>(x => x.IncomeGLAccount.Number) ?? ""
            },
            new() {
                Title = "Income GL Account Name",
                Field = ClassMembers.GetMemberName<SecurityGridItemViewModel>(x => x.IncomeGLAccount.Name) ?? ""
            },
            new() {
                Title = "Crop Year",
                Field = ClassMembers.GetMemberName<SecurityGridItemViewModel>(x => x.CropYear) ?? ""
            },
            new() {
                Title = "Unit Price",
                Field = ClassMembers.GetMemberName<SecurityGridItemViewModel>(x => x.UnitPrice) ?? ""
            },
            new() {
                Title = "Unit Description",
                Field = ClassMembers.GetMemberName<SecurityGridItemViewModel>(x => x.UnitDescription) ?? ""
            },
            new() {
                Title = "Maturity Date",
                Field = ClassMembers.GetMemberName<SecurityGridItemViewModel>(x => x.MaturityDate) ?? ""
            },
            new() {
                Title = "Max Price",
                Field = ClassMembers.GetMemberName<SecurityGridItemViewModel>(x => x.MaxPrice) ?? ""
            },
            new() {
                Title = "Is Active",
                Field = ClassMembers.GetMemberName<SecurityGridItemViewModel>(x => x.IsActive) ?? ""
            },
            new() {
                Title = "Security Description",
                Field = ClassMembers.GetMemberName<SecurityGridItemViewModel>(x => x.SecurityDescription) ?? ""
            },
        };

        /// <summary>
        /// Each sequence number is a fixed literal tied to its call site, and Blazor's diffing
        /// matches frames by these numbers. They must stay constant and ascend through the source,
        /// though gaps such as 2 or 6 are harmless.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "security-list");
            builder.AddMarkupContent(3, "<h1>Securities</h1>\n    ");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "loader-container");
            builder.OpenComponent<TelerikLoader>(7);
            builder.AddAttribute(8, "Type", LoaderType.Pulsing);
            builder.AddAttribute(9, "Size", "lg");
            builder.AddAttribute(10, "ThemeColor", "Primary");
            // This is re-evaluated on every render, so the loader only appears or disappears when
            // the view model triggers a re-render.
            builder.AddAttribute(11, "Visible", ViewModel.IsLoading);
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(12, "\n    ");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "global-filters");
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "global-filters-item");
            builder.AddMarkupContent(19, "\n            Department\n            ");
            // Lists BankDto items, showing Name and binding the int Id. "Global" is the text shown
            // when no department is selected.
            builder.OpenComponent<TelerikDropDownList<BankDto, int>>(20);
            builder.AddAttribute(21, "Data", ViewModel.Departments);
            builder.AddAttribute(22, "Filterable", false);
            builder.AddAttribute(23, "DefaultText", "Global");
            builder.AddAttribute(24, "TextField", "Name");
            builder.AddAttribute(25, "ValueField", "Id");
            // The change argument is discarded, so GlobalFilterChanged must read the current
            // selection from SelectedDepartment, which the ValueChanged callback below keeps
            // updated.
            builder.AddAttribute(26, "OnChange", EventCallback.Factory.Create<object>(this, new Action(ViewModel.GlobalFilterChanged)));
            builder.AddAttribute(27, "Value", ViewModel.SelectedDepartment);
            builder.AddAttribute(28, "ValueChanged", EventCallback.Factory.Create<int>(this, value => ViewModel.SelectedDepartment = value));
            // Together, Value, ValueChanged and ValueExpression form the expanded equivalent of a
            // two-way binding to SelectedDepartment.
            builder.AddAttribute(29, "ValueExpression", (Expression<Func<int>>)(() => ViewModel.SelectedDepartment));
            builder.AddAttribute(30, "DropDownListSettings", (RenderFragment)(settingsBuilder =>
            {
                settingsBuilder.OpenComponent<DropDownListPopupSettings>(31);
                settingsBuilder.AddAttribute(32, "Height", "auto");
                settingsBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            // The clear link exists in the tree only while the view model reports active filters.
            // Its frames simply drop out otherwise.
            if (ViewModel.HasActiveFilters)
            {
                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "clear-all-container");
                builder.OpenElement(36, "a");
                builder.AddAttribute(37, "class", "general-link");
                // An empty href keeps the anchor styled as a link. Preventing the default click
                // stops the browser from navigating, so only ClearAllFilters runs.
                builder.AddAttribute(38, "href", "");
                builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(ViewModel.ClearAllFilters)));
                builder.AddEventPreventDefaultAttribute(40, "onclick", true);
                builder.AddContent(42, "Clear Filters");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.AddMarkupContent(43, "\n    ");
            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "security-list-container");
            builder.OpenComponent<NorroLin<SecurityGridItemViewModel>>(47);
            builder.AddAttribute(48, "HasEmptyStateTemplate", false);
            // The grid asks the view model for its rows through this delegate.
            builder.AddAttribute(49, "OnReadItems", ViewModel.ReadItemsAction);
            builder.AddAttribute(50, "ExportColumns", ExportColumns);
            // The name is "securities_" plus the year-month-day from the local clock when this
            // render runs. It can therefore change if the page re-renders across midnight.
            builder.AddAttribute(51, "SpreadsheetExportFileName", "securities_" + DateTime.Now.ToString("yyyy-MM-dd"));
            builder.AddAttribute(52, "Columns", (RenderFragment)(columnsBuilder =>
            {
                columnsBuilder.OpenComponent<SecuritiesGridColumns>(53);
                // These are plain Action delegates rather than EventCallbacks, so invoking them
                // does not re-render this page automatically. The view model refreshes through the
                // StateHasChanged hook it receives after the first render.
                columnsBuilder.AddAttribute(54, "OnItemEdit", new Action<object>(ViewModel.OnItemEditAsync));
                columnsBuilder.AddAttribute(55, "OnItemDelete", new Action<object>(ViewModel.OnItemDeleteAsync));
                columnsBuilder.CloseComponent();
            }));
            // Fills _grid; the reference only becomes non-null once this render has been applied.
            builder.AddComponentReferenceCapture(56, value => _grid = (NorroLin<SecurityGridItemViewModel>)value);
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(57, "\n    ");
            builder.OpenElement(58, "div");
            builder.AddAttribute(59, "class", "security-list-footer");
            builder.OpenComponent<TelerikSplitButton>(61);
            // Clicking the main part of the split button runs the same Excel export as the first
            // menu item.
            builder.AddAttribute(62, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, TriggerExcelExport));
            builder.AddAttribute(63, "Rounded", "full");
            builder.AddAttribute(64, "Class", "primary-transparent");
            builder.AddAttribute(65, "SplitButtonContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.AddContent(66, "Export");
            }));
            // These are the two dropdown choices of the split button, one for Excel and one for
            // CSV, each routed to its own trigger method.
            builder.AddAttribute(67, "SplitButtonItems", (RenderFragment)(itemsBuilder =>
            {
                itemsBuilder.OpenComponent<SplitButtonItem>(68);
                itemsBuilder.AddAttribute(69, "Icon", "file-excel");
                itemsBuilder.AddAttribute(70, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, TriggerExcelExport));
                itemsBuilder.AddAttribute(71, "ChildContent", (RenderFragment)(itemBuilder =>
                {
                    itemBuilder.AddContent(72, "Export to Excel");
                }));
                itemsBuilder.CloseComponent();
                itemsBuilder.AddMarkupContent(73, "\n                ");
                itemsBuilder.OpenComponent<SplitButtonItem>(74);
                itemsBuilder.AddAttribute(75, "Icon", "file-csv");
                itemsBuilder.AddAttribute(76, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, TriggerCsvExport));
                itemsBuilder.AddAttribute(77, "ChildContent", (RenderFragment)(itemBuilder =>
                {
                    itemBuilder.AddContent(78, "Export to CSV");
                }));
                itemsBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(79, "\n        ");
            builder.OpenComponent<TelerikButton>(80);
            builder.AddAttribute(81, "Rounded", "full");
            builder.AddAttribute(82, "ThemeColor", "primary");
            // Opening the add form is left to the view model, which flips
            // IsAddEditSecurityFormVisible for the window below.
            builder.AddAttribute(83, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(ViewModel.ShowAddForm)));
            builder.AddAttribute(84, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                buttonBuilder.AddContent(85, "Add Security");
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(86, "\n");
            builder.OpenComponent<ConfirmationDialog>(87);
            // The dialog has no parameters here. The view model receives this reference after the
            // first render and drives the dialog through it.
            builder.AddComponentReferenceCapture(88, value => DeleteConfirmationDialog = (ConfirmationDialog)value);
            builder.CloseComponent();

            builder.AddMarkupContent(89, "\n\n");
            builder.OpenComponent<TelerikWindow>(90);
            builder.AddAttribute(91, "Width", "600px");
            builder.AddAttribute(92, "Centered", true);
            builder.AddAttribute(93, "Modal", true);
            builder.AddAttribute(94, "Draggable", false);
            builder.AddAttribute(95, "Resizable", false);
            builder.AddAttribute(96, "Height", "calc(100% - 200px)");
            // The window opens and closes from the view model flag. When the window changes its
            // own visibility, for example through the Close action, VisibleChanged writes the new
            // state back.
            builder.AddAttribute(97, "Visible", ViewModel.IsAddEditSecurityFormVisible);
            builder.AddAttribute(98, "VisibleChanged", EventCallback.Factory.Create<bool>(this, new Action<bool>(OnVisibleChanged)));
            builder.AddAttribute(99, "WindowTitle", (RenderFragment)(titleBuilder =>
            {
                // The add/edit view model supplies the title, so the header can differ between
                // adding and editing.
                titleBuilder.AddContent(100, ViewModel.SecurityAddOrEditViewModel.Title);
            }));
            builder.AddAttribute(101, "WindowActions", (RenderFragment)(actionsBuilder =>
            {
                actionsBuilder.OpenComponent<WindowAction>(102);
                actionsBuilder.AddAttribute(103, "Name", "Close");
                actionsBuilder.CloseComponent();
            }));
            builder.AddAttribute(104, "WindowContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenComponent<SecurityAddOrEdit>(105);
                // The window content reuses the same add/edit view model that supplies the title.
                contentBuilder.AddAttribute(106, "ViewModel", (SecurityAddOrEditViewModelBase)ViewModel.SecurityAddOrEditViewModel);
                contentBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Blazor can render once before this await completes. That first render shows whatever
        /// IsLoading and the other view model values hold at that moment.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await ViewModel.InitializeAsync();
        }

        /// <summary>
        /// Component references are only populated after a render, so the view model gets them
        /// once, on the first render. InitializeAsync may still be running then and cannot rely on
        /// Grid or DeleteConfirmationDialog being set.
        /// </summary>
        protected override void OnAfterRender(bool firstRender)
        {
            if (firstRender)
            {
                // Gives the view model a way to request a re-render, which callbacks passed as
                // plain Actions would not cause otherwise.
                ViewModel.StateHasChanged = StateHasChanged;
                ViewModel.Grid = _grid;
                ViewModel.DeleteConfirmationDialog = DeleteConfirmationDialog;
            }
        }

        /// <summary>
        /// Keeps the view model flag in step when the window closes itself; otherwise the next
        /// render would reopen it.
        /// </summary>
        private void OnVisibleChanged(bool visible)
        {
            ViewModel.IsAddEditSecurityFormVisible = visible;
        }

        /// <summary>
        /// Shows the global loader with an empty message, then calls a JavaScript function named
        /// clickButton with a CSS selector for the grid's CSV export button. Nothing in this method
        /// hides the loader again.
        /// </summary>
        private async Task TriggerCsvExport()
        {
            LoaderAccessor.Loader.Show("");
            const string selector = ".norrolin-export-csv-button";
            await JsRuntime.InvokeVoidAsync("clickButton", selector);
        }

        /// <summary>
        /// Same pattern as the CSV trigger, but it targets the grid's Excel export button.
        /// </summary>
        private async Task TriggerExcelExport()
        {
            LoaderAccessor.Loader.Show("");
            const string selector = ".norrolin-export-excel-button";
            await JsRuntime.InvokeVoidAsync("clickButton", selector);
        }
    }
}
