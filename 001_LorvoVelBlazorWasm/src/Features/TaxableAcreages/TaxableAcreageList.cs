/*
 * Renders the taxable acreage page: two drop-down filters, a NorroLin grid of
 * TaxableAcreageGridItemViewModel rows, an export and add footer, and the dialogs and modal window
 * those actions open. Almost all state and behaviour live in the injected
 * TaxableAcreageListViewModel; the component only builds markup, binds filter values and events to
 * it, and hands it references to rendered children. Initialization gives the view model a way to
 * trigger re-renders before it loads anything, and each render passes it fresh component
 * references. Export buttons do not export directly but ask JavaScript to click export buttons
 * found by CSS class.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Features.Components.TaxBillComponent;
using LorvoVel.BlazorWasm.Features.TaxableAcreages.Components;
using LorvoVel.BlazorWasm.Features.TaxableAcreages.ViewModels;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.TaxableAcreages;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.TaxableAcreages;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Utilities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Telerik.Blazor.Common.Export.Excel;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.TaxableAcreages
{
    /// <summary>
    /// Only users meeting the named authorization policy can reach this page at the
    /// /taxable-acreage route.
    /// </summary>
    [Authorize(Policy = "CydeNexUser")]
    [Route("/taxable-acreage")]
    public class TaxableAcreageList : ComponentBase
    {
        [Inject]
        private ILoaderAccessor LoaderAccessor { get; set; }

        [Inject]
        private IJSRuntime JsRuntime { get; set; }

        /// <summary>
        /// The view model holds the filters, grid data source, form visibility and all row actions;
        /// this component reads its properties while rendering and passes its methods as callbacks.
        /// </summary>
        [Inject]
        private TaxableAcreageListViewModel ViewModel { get; set; }

        /// <summary>
        /// Filled by the reference capture in BuildRenderTree, so it is null until the first render
        /// finishes.
        /// </summary>
        private ConfirmationDialog DeleteConfirmationDialog { get; set; }
        /// <summary>
        /// Filled the same way as the confirmation dialog; OnAddTaxBill relies on it, which works
        /// because that handler only runs from grid clicks after a render.
        /// </summary>
        private TaxBillModal TaxBillModal { get; set; }

        /// <summary>
        /// Runs after every render, not only the first, so the view model always holds the dialog
        /// instance captured by the latest render; during initialization it is not yet set.
        /// </summary>
        protected override void OnAfterRender(bool firstRender)
        {
            ViewModel.DeleteConfirmationDialog = DeleteConfirmationDialog;
        }

        protected override async Task OnInitializedAsync()
        {
            // Set before InitializeAsync so that anything the view model loads during
            // initialization can already request a re-render of this component.
            ViewModel.StateHasChanged = StateHasChanged;
            await ViewModel.InitializeAsync();
        }

        /// <summary>
        /// Grid columns pass the row as a plain object; only a TaxableAcreageGridItemViewModel
        /// opens the tax bill modal with its Dto, and any other value is silently ignored.
        /// </summary>
        private void OnAddTaxBill(object obj)
        {
            if (obj is TaxableAcreageGridItemViewModel taxableAcreageVM)
            {
                TaxBillModal.Show(taxableAcreageVM.Dto);
            }
        }

        /// <summary>
        /// Builds a new list on every read, describing the columns written by the grid's
        /// spreadsheet export. Each Field is the result of ClassMembers.GetMemberName over a lambda
        /// on the row type, falling back to an empty string when that yields null. Some fields
        /// reach into the row's Dto and others use row-level properties such as Farm,
        /// TaxableAcreageName and ZipCode.
        /// </summary>
        public IList<ExcelExportableColumn> ExportColumns => new List<ExcelExportableColumn>
        {
            new ()
            {
                // Titles are the header text in the exported file; Width and NumberFormat, where
                // given, shape that column only.
                Title = "Account Short Name",
                Field = ClassMembers.GetMemberName((TaxableAcreageGridItemViewModel x) => x.Dto.Account.ShortName) ?? "",
            },
            new ()
            {
                Title = "Account Number",
                Field = ClassMembers.GetMemberName((TaxableAcreageGridItemViewModel x) => x.Dto.Account.InternalId) ?? "",
            },
            new ()
            {
                Title = "Farm Short Name",
                Field = ClassMembers.GetMemberName((TaxableAcreageGridItemViewModel x) => x.Farm.ShortName) ?? "",
                Width = "80px"
            },
            new ()
            {
                Title = "Farm Number",
                Field = ClassMembers.GetMemberName((TaxableAcreageGridItemViewModel x) => x.Farm.InternalId) ?? "",
                Width = "95px"
            },
            new ()
            {
                Title = "Parcel #",
                Field = ClassMembers.GetMemberName((TaxableAcreageGridItemViewModel x) => x.Dto.ParcelNumber) ?? "",
                Width = "55px"
            },
            new ()
            {
                Title = "# of Acres",
                Field = ClassMembers.GetMemberName((TaxableAcreageGridItemViewModel x) => x.Dto.NumberOfAcres) ?? "",
                NumberFormat = "0.000",
                Width = "70px",
            },
            new ()
            {
                Title = "Section",
                Field = ClassMembers.GetMemberName((TaxableAcreageGridItemViewModel x) => x.Dto.Section) ?? "",
                Width = "55px",
            },
            new ()
            {
                Title = "Township Name",
                Field = ClassMembers.GetMemberName((TaxableAcreageGridItemViewModel x) => x.Dto.TownshipName) ?? "",
                Width = "110px"
            },
            new ()
            {
                Title = "Township Number",
                Field = ClassMembers.GetMemberName((TaxableAcreageGridItemViewModel x) => x.Dto.TownshipNumber) ?? "",
                Width = "125px"
            },
            new ()
            {
                Title = "Range",
                Field = ClassMembers.GetMemberName((TaxableAcreageGridItemViewModel x) => x.Dto.Range) ?? "",
                Width = "45px",
            },
            new ()
            {
                Title = "County",
                Field = ClassMembers.GetMemberName((TaxableAcreageGridItemViewModel x) => x.TaxableAcreageName.OrganizationOrNameWithComma) ?? "",
                Width = "60px"
            },
            new ()
            {
                Title = "State",
                Field = ClassMembers.GetMemberName((TaxableAcreageGridItemViewModel x) => x.Dto.State.Name) ?? "",
                Width = "90px"
            },
            new ()
            {
                Title = "Zip Code",
                Field = ClassMembers.GetMemberName((TaxableAcreageGridItemViewModel x) => x.ZipCode) ?? "",
                Width = "60px"
            },
            new ()
            {
                Title = "Legal Description",
                Field = ClassMembers.GetMemberName((TaxableAcreageGridItemViewModel x) => x.Dto.LegalDescription) ?? "",
                Width = "115px"
            },
        };

        /// <summary>
        /// Builds the markup by hand. The integer passed to each call is a sequence number Blazor
        /// uses to match nodes between renders, so each must stay a fixed literal, unique within
        /// its builder; the conditional block below keeps its own numbers whether or not it
        /// renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Outer wrapper: heading, filter bar, grid container, footer; dialogs and the window
            // are rendered after it.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "taxable-acreage-list");
            builder.AddMarkupContent(2, "<h1>Taxable Acreage</h1>");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "global-filters");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "global-filters-item");
            builder.AddContent(7, "Department");
            // Department filter. Value, ValueChanged and ValueExpression together give two-way
            // binding to SelectedDepartment, while OnChange separately tells the view model that a
            // global filter changed.
            builder.OpenComponent<TelerikDropDownList<BankDto, int>>(8);
            builder.AddAttribute(9, "Data", ViewModel.Departments);
            builder.AddAttribute(10, "ClearButton", false);
            // Telerik shows DefaultText while the bound int is its default value, 0, so "(All)"
            // appears until a department is chosen.
            builder.AddAttribute(11, "DefaultText", "(All)");
            builder.AddAttribute(12, "TextField", "Name");
            builder.AddAttribute(13, "ValueField", "Id");
            builder.AddAttribute(14, "OnChange", EventCallback.Factory.Create<object>(this, ViewModel.GlobalFilterChangedAction));
            builder.AddAttribute(15, "Value", ViewModel.SelectedDepartment);
            builder.AddAttribute(16, "ValueChanged", EventCallback.Factory.Create<int>(this, value => ViewModel.SelectedDepartment = value));
            builder.AddAttribute(17, "ValueExpression", (Expression<Func<int>>)(() => ViewModel.SelectedDepartment));
            // The popup sizes to its content rather than a fixed height.
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(popupBuilder =>
            {
                popupBuilder.OpenComponent<DropDownListPopupSettings>(19);
                popupBuilder.AddAttribute(20, "Height", "auto");
                popupBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "global-filters-item");
            builder.AddContent(23, "Officer");
            // Officer filter, wired the same way as the department filter but bound to
            // SelectedOfficer and fed from Officers.
            builder.OpenComponent<TelerikDropDownList<UserOutDto, int>>(24);
            builder.AddAttribute(25, "Data", ViewModel.Officers);
            builder.AddAttribute(26, "ClearButton", false);
            builder.AddAttribute(27, "DefaultText", "(All)");
            builder.AddAttribute(28, "TextField", "Name");
            builder.AddAttribute(29, "ValueField", "Id");
            builder.AddAttribute(30, "OnChange", EventCallback.Factory.Create<object>(this, ViewModel.GlobalFilterChangedAction));
            builder.AddAttribute(31, "Value", ViewModel.SelectedOfficer);
            builder.AddAttribute(32, "ValueChanged", EventCallback.Factory.Create<int>(this, value => ViewModel.SelectedOfficer = value));
            builder.AddAttribute(33, "ValueExpression", (Expression<Func<int>>)(() => ViewModel.SelectedOfficer));
            builder.AddAttribute(34, "ChildContent", (RenderFragment)(popupBuilder =>
            {
                popupBuilder.OpenComponent<DropDownListPopupSettings>(35);
                popupBuilder.AddAttribute(36, "Height", "auto");
                popupBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            // The Clear Filters link only appears when the view model reports active filters, and
            // it is rebuilt on each render as that changes.
            if (ViewModel.HasActiveFilters)
            {
                builder.OpenElement(37, "div");
                builder.AddAttribute(38, "class", "clear-all-container");
                builder.OpenElement(39, "a");
                builder.AddAttribute(40, "class", "general-link");
                // An empty href keeps the anchor styled as a link; the preventDefault attribute
                // below stops the click from navigating, so only ClearAllFilters runs.
                builder.AddAttribute(41, "href", "");
                builder.AddAttribute(42, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(ViewModel.ClearAllFilters)));
                builder.AddEventPreventDefaultAttribute(43, "onclick", true);
                builder.AddContent(44, "Clear Filters");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "taxable-acreage-list-container");
            // NorroLin is the grid; it pulls rows through the view model's ReadItemsAction rather
            // than receiving a data list.
            builder.OpenComponent<NorroLin<TaxableAcreageGridItemViewModel>>(47);
            builder.AddAttribute(48, "HasEmptyStateTemplate", false);
            builder.AddAttribute(49, "OnReadItems", ViewModel.ReadItemsAction);
            builder.AddAttribute(50, "ExportColumns", ExportColumns);
            // The export file name carries the local date in year-month-day form, computed at
            // render time.
            builder.AddAttribute(51, "SpreadsheetExportFileName", $"taxable-acreages-{DateTime.Now.ToString("yyyy-MM-dd")}");
            builder.AddAttribute(52, "Columns", (RenderFragment)(columnsBuilder =>
            {
                columnsBuilder.OpenComponent<TaxableAcreageGridColumns>(53);
                // Edit and delete go to the view model, while adding a tax bill stays in this
                // component because the modal reference lives here. Edit wraps an async view model
                // call in a synchronous Action, so the caller does not wait for it.
                columnsBuilder.AddAttribute(54, "OnItemEdit", new Action<object>(async x => await ViewModel.OnEditTaxableAcreageClicked(x)));
                columnsBuilder.AddAttribute(55, "OnItemDelete", new Action<object>(ViewModel.OnItemDelete));
                columnsBuilder.AddAttribute(56, "OnAddTaxBill", new Action<object>(OnAddTaxBill));
                columnsBuilder.AddAttribute(57, "States", ViewModel.StatesFilter);
                columnsBuilder.CloseComponent();
            }));
            // Gives the view model the grid instance after each render so it can act on the grid
            // itself.
            builder.AddComponentReferenceCapture(58, grid => ViewModel.Grid = (NorroLin<TaxableAcreageGridItemViewModel>)grid);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(59, "div");
            builder.AddAttribute(60, "class", "taxable-acreage-list-footer");
            builder.OpenComponent<TelerikSplitButton>(61);
            // The split button's main face and its Excel item both run TriggerExcelExport; only
            // the CSV item differs.
            builder.AddAttribute(62, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(TriggerExcelExport)));
            builder.AddAttribute(63, "Rounded", "full");
            builder.AddAttribute(64, "Class", "primary-transparent");
            builder.AddAttribute(65, "SplitButtonContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.AddContent(66, "Export");
            }));
            builder.AddAttribute(67, "SplitButtonItems", (RenderFragment)(itemsBuilder =>
            {
                itemsBuilder.OpenComponent<SplitButtonItem>(68);
                itemsBuilder.AddAttribute(69, "Icon", "file-excel");
                itemsBuilder.AddAttribute(70, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(TriggerExcelExport)));
                itemsBuilder.AddAttribute(71, "ChildContent", (RenderFragment)(textBuilder =>
                {
                    textBuilder.AddContent(72, "Export to Excel");
                }));
                itemsBuilder.CloseComponent();

                itemsBuilder.OpenComponent<SplitButtonItem>(73);
                itemsBuilder.AddAttribute(74, "Icon", "file-csv");
                itemsBuilder.AddAttribute(75, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(TriggerCsvExport)));
                itemsBuilder.AddAttribute(76, "ChildContent", (RenderFragment)(textBuilder =>
                {
                    textBuilder.AddContent(77, "Export to CSV");
                }));
                itemsBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TelerikButton>(78);
            builder.AddAttribute(79, "Rounded", "full");
            builder.AddAttribute(80, "ThemeColor", "primary");
            // Opens the add flow through the view model, which controls IsAddEditFormVisible and
            // the form's data.
            builder.AddAttribute(81, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => ViewModel.OnAddTaxableAcreageClicked())));
            builder.AddAttribute(82, "ChildContent", (RenderFragment)(textBuilder =>
            {
                textBuilder.AddContent(83, "Add Taxable Acreage");
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // Rendered outside the page wrapper; only the captured reference is used, which
            // OnAfterRender forwards to the view model.
            builder.OpenComponent<ConfirmationDialog>(84);
            builder.AddComponentReferenceCapture(85, dialog => DeleteConfirmationDialog = (ConfirmationDialog)dialog);
            builder.CloseComponent();

            builder.OpenComponent<TaxBillModal>(86);
            builder.AddComponentReferenceCapture(87, modal => TaxBillModal = (TaxBillModal)modal);
            builder.CloseComponent();

            // Modal add/edit window whose visibility is driven by the view model. VisibleChanged
            // fires when the window asks to change it, for example from the Close action, and
            // OnFormVisibleChanged decides the result.
            builder.OpenComponent<TelerikWindow>(88);
            builder.AddAttribute(89, "Width", "600px");
            builder.AddAttribute(90, "Centered", true);
            builder.AddAttribute(91, "Modal", true);
            builder.AddAttribute(92, "Draggable", false);
            builder.AddAttribute(93, "Resizable", false);
            builder.AddAttribute(94, "Height", "calc(100% - 200px)");
            builder.AddAttribute(95, "Visible", ViewModel.IsAddEditFormVisible);
            builder.AddAttribute(96, "VisibleChanged", EventCallback.Factory.Create<bool>(this, new Action<bool>(ViewModel.OnFormVisibleChanged)));
            builder.AddAttribute(97, "WindowTitle", (RenderFragment)(titleBuilder =>
            {
                // Title comes from the current TaxableAcreageAddOrEdit object, so that object must
                // be non-null whenever this fragment renders.
                titleBuilder.AddContent(98, ViewModel.TaxableAcreageAddOrEdit.Title);
            }));
            builder.AddAttribute(99, "WindowActions", (RenderFragment)(actionsBuilder =>
            {
                actionsBuilder.OpenComponent<WindowAction>(100);
                actionsBuilder.AddAttribute(101, "Name", "Close");
                actionsBuilder.CloseComponent();
            }));
            builder.AddAttribute(102, "WindowContent", (RenderFragment)(contentBuilder =>
            {
                // The form edits the view model's TaxableAcreageAddOrEdit instance. OnSave and
                // OnClose hand control back to the view model, and AccountEditable true allows the
                // account to be chosen here.
                contentBuilder.OpenComponent<TaxableAcreageAddOrEdit>(103);
                contentBuilder.AddAttribute(104, "TaxableAcreage", ViewModel.TaxableAcreageAddOrEdit);
                contentBuilder.AddAttribute(105, "OnSave", new Func<Task>(ViewModel.OnTaxableAcreageAddedAsync));
                contentBuilder.AddAttribute(106, "OnClose", new Action(ViewModel.CloseForm));
                contentBuilder.AddAttribute(107, "AccountEditable", true);
                contentBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Shows the loader with no message, then has JavaScript click the element matching the CSS
        /// class selector, so the grid's own CSV export does the work. This method does not hide
        /// the loader again.
        /// </summary>
        private async Task TriggerCsvExport()
        {
            LoaderAccessor.Loader.Show(String.Empty);
            string csvExportButtonClassForm = ".norrolin-export-csv-button";
            await JsRuntime.InvokeVoidAsync("clickButton", csvExportButtonClassForm);
        }

        /// <summary>
        /// Same pattern as TriggerCsvExport but targets the grid's Excel export button, whose
        /// output uses ExportColumns and the dated file name.
        /// </summary>
        private async Task TriggerExcelExport()
        {
            LoaderAccessor.Loader.Show(String.Empty);
            string excelExportButtonClassForm = ".norrolin-export-excel-button";
            await JsRuntime.InvokeVoidAsync("clickButton", excelExportButtonClassForm);
        }
    }
}
