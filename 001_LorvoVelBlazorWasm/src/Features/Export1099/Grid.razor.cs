/*
 * Builds a routable Blazor page directly with RenderTreeBuilder: a row of filters, a data grid and
 * an export footer. Every filter input binds two-way to a property on the injected
 * Export1099ViewModel, and the Go and Reset buttons call its ApplySettings and Reset. The grid
 * gets its rows through the view model's ReadItemsAction and its spreadsheet columns from
 * ExportColumns. At startup the page first hands the view model its StateHasChanged delegate, then
 * awaits InitializeAsync, and after the first render passes along the captured grid instance. The
 * footer buttons show the loader and then ask a JavaScript helper to click an element matched by a
 * CSS selector.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Blazored.FluentValidation;
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Features.Export1099.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Utilities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Telerik.Blazor.Common.Export.Excel;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Export1099
{
    /// <summary>
    /// The page is reachable at /export-1099 only for users who satisfy the named authorization
    /// policy; unauthorized users never reach the render code below.
    /// </summary>
    [Authorize(Policy = "CydeNexUser")]
    [Route("/export-1099")]
    public class Grid : ComponentBase
    {
        // Dependency Injection
        [Inject] 
        private ILoaderAccessor LoaderAccessor { get; set; } = null!;

        /// <summary>
        /// Used only to call the JavaScript function clickButton from the two export triggers.
        /// </summary>
        [Inject]
        private IJSRuntime JsRuntime { get; set; } = null!;

        /// <summary>
        /// Holds all filter state and the grid read logic, so this component keeps no filter values
        /// of its own and reads them back from the view model on every render.
        /// </summary>
        [Inject]
        private Export1099ViewModel ViewModel { get; set; } = null!;

        /// <summary>
        /// Filled by the reference capture in BuildRenderTree; it stays null until the first render
        /// has been applied, which is why OnAfterRender, not initialization, forwards it.
        /// </summary>
        private NorroLin<Export1099Item>? _grid;

        /// <summary>
        /// Builds a new list on every access, including once per render where it is passed to the
        /// grid. Order defines the spreadsheet column order, and each Title is the header text.
        /// </summary>
        public IList<ExcelExportableColumn> ExportColumns {
            get
            {
                // Several columns map to the same Blank member, so they share one Field name and
                // differ only in Title; the ?? "" keeps Field non-null if GetMemberName returns
                // null.
                return new List<ExcelExportableColumn>
                {
                    new()
                    {
                        // The lambda is read as an expression to get the property name as a
                        // string, so renaming an Export1099Item property keeps this mapping
                        // compiling.
                        Title = "Rcp TIN",
                        Field = ClassMembers.GetMemberName<Export1099Item>(o => o.RcpTin) ?? ""
                    },
                    new()
                    {
                        Title = "Last Name/Company",
                        Field = ClassMembers.GetMemberName<Export1099Item>(o => o.Name) ?? ""
                    },
                    new()
                    {
                        Title = "First Name",
                        Field = ClassMembers.GetMemberName<Export1099Item>(o => o.Blank) ?? ""
                    },
                    new()
                    {
                        Title = "Name Line 2",
                        Field = ClassMembers.GetMemberName<Export1099Item>(o => o.Blank) ?? ""
                    },
                    new()
                    {
                        Title = "Address Type",
                        Field = ClassMembers.GetMemberName<Export1099Item>(o => o.Blank) ?? ""
                    },
                    new()
                    {
                        Title = "Address Deliv/Street",
                        Field = ClassMembers.GetMemberName<Export1099Item>(o => o.AddressLine1) ?? ""
                    },
                    new()
                    {
                        Title = "Address Apt/Suite",
                        Field = ClassMembers.GetMemberName<Export1099Item>(o => o.AddressLine2) ?? ""
                    },
                    new()
                    {
                        Title = "City",
                        Field = ClassMembers.GetMemberName<Export1099Item>(o => o.City) ?? ""
                    },
                    new()
                    {
                        Title = "State",
                        Field = ClassMembers.GetMemberName<Export1099Item>(o => o.State) ?? ""
                    },
                    new()
                    {
                        Title = "Zip",
                        Field = ClassMembers.GetMemberName<Export1099Item>(o => o.Zip) ?? ""
                    },
                    new()
                    {
                        Title = "Country",
                        Field = ClassMembers.GetMemberName<Export1099Item>(o => o.Country) ?? ""
                    },
                    new()
                    {
                        Title = "Rcp Account",
                        Field = ClassMembers.GetMemberName<Export1099Item>(o => o.RcpAccount) ?? ""
                    },
                    new()
                    {
                        Title = "Rcp Email",
                        Field = ClassMembers.GetMemberName<Export1099Item>(o => o.Blank) ?? ""
                    },
                    new()
                    {
                        Title = "2nd TIN Notice",
                        Field = ClassMembers.GetMemberName<Export1099Item>(o => o.Blank) ?? ""
                    },
                    new()
                    {
                        Title = "FATCA Checkbox",
                        Field = ClassMembers.GetMemberName<Export1099Item>(o => o.Blank) ?? ""
                    },
                    new()
                    {
                        Title = "Box 1 Amount",
                        Field = ClassMembers.GetMemberName<Export1099Item>(o => o.Amount) ?? ""
                    },
                    new()
                    {
                        Title = "Box 2 Amount",
                        Field = ClassMembers.GetMemberName<Export1099Item>(o => o.Blank) ?? ""
                    },
                    new()
                    {
                        Title = "Box 3 Amount",
                        Field = ClassMembers.GetMemberName<Export1099Item>(o => o.Blank) ?? ""
                    },
                    new()
                    {
                        Title = "Box 4 Amount",
                        Field = ClassMembers.GetMemberName<Export1099Item>(o => o.Blank) ?? ""
                    },
                    new()
                    {
                        Title = "Box 5 Amount",
                        Field = ClassMembers.GetMemberName<Export1099Item>(o => o.Blank) ?? ""
                    },
                    new()
                    {
                        Title = "Box 6 Amount",
                        Field = ClassMembers.GetMemberName<Export1099Item>(o => o.Blank) ?? ""
                    },
                    new()
                    {
                        Title = "Box 7 Amount",
                        Field = ClassMembers.GetMemberName<Export1099Item>(o => o.Blank) ?? ""
                    },
                    new()
                    {
                        Title = "Box 8 Amount",
                        Field = ClassMembers.GetMemberName<Export1099Item>(o => o.Blank) ?? ""
                    },
                    new()
                    {
                        Title = "Box 9 Amount",
                        Field = ClassMembers.GetMemberName<Export1099Item>(o => o.Blank) ?? ""
                    },
                    new()
                    {
                        Title = "Box 10 Amount",
                        Field = ClassMembers.GetMemberName<Export1099Item>(o => o.Blank) ?? ""
                    },
                    new()
                    {
                        Title = "Box 11 Amount",
                        Field = ClassMembers.GetMemberName<Export1099Item>(o => o.Blank) ?? ""
                    },
                    new()
                    {
                        Title = "Box 12 Amount",
                        Field = ClassMembers.GetMemberName<Export1099Item>(o => o.Blank) ?? ""
                    },
                    new()
                    {
                        Title = "Box 13 Amount",
                        Field = ClassMembers.GetMemberName<Export1099Item>(o => o.Blank) ?? ""
                    },
                    new()
                    {
                        Title = "Box 14 CUSIP No",
                        Field = ClassMembers.GetMemberName<Export1099Item>(o => o.Blank) ?? ""
                    },
                    new()
                    {
                        Title = "Box 15 State",
                        Field = ClassMembers.GetMemberName<Export1099Item>(o => o.Blank) ?? ""
                    },
                    new()
                    {
                        Title = "Box 16 ID Number",
                        Field = ClassMembers.GetMemberName<Export1099Item>(o => o.Blank) ?? ""
                    },
                    new()
                    {
                        Title = "Box 17 Amount",
                        Field = ClassMembers.GetMemberName<Export1099Item>(o => o.Blank) ?? ""
                    },
                    new()
                    {
                        Title = "Form Category",
                        Field = ClassMembers.GetMemberName<Export1099Item>(o => o.Blank) ?? ""
                    },
                    new()
                    {
                        Title = "Form Source",
                        Field = ClassMembers.GetMemberName<Export1099Item>(o => o.Blank) ?? ""
                    },
                    new()
                    {
                        Title = "Tax State",
                        Field = ClassMembers.GetMemberName<Export1099Item>(o => o.Blank) ?? ""
                    }
                };
            }
        }

        /// <summary>
        /// Sequence numbers passed to the builder must stay fixed for each source position, because
        /// Blazor diffs renders by them; reordering or reusing a number breaks change detection.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // One shared upper bound for both amount boxes, so From Amount and To Amount accept
            // the same range, starting at the 0 minimum set below.
            decimal? maxAmount = 999999999999999999m;

            // Outer wrapper; it stays open until the final CloseElement, so every Open call must
            // be matched before it.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "export-1099-list");
            // Static heading added as raw markup, so it is not diffed attribute by attribute.
            builder.AddMarkupContent(2, "<h1>1099 Pro Export</h1>");

            // Filters
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "global-filters");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "global-filters-item");
            builder.AddContent(7, "Department");
            // TValue is int, matching ViewModel.DepartmentId, while the items are BankDto;
            // TextField and ValueField name BankDto properties as strings, so renaming Name or Id
            // silently breaks the list.
            builder.OpenComponent<TelerikDropDownList<BankDto, int>>(8);
            builder.AddAttribute(9, "Data", ViewModel.Departments);
            builder.AddAttribute(10, "Filterable", false);
            // Text shown when no department is selected.
            builder.AddAttribute(11, "DefaultText", "(All)");
            builder.AddAttribute(12, "TextField", "Name");
            builder.AddAttribute(13, "ValueField", "Id");
            builder.AddAttribute(14, "Value", ViewModel.DepartmentId);
            // A callback created with this as receiver also re-renders this component after it
            // runs, so the new value shows without an explicit StateHasChanged.
            builder.AddAttribute(15, "ValueChanged", EventCallback.Factory.Create<int>(this, (int value) => ViewModel.DepartmentId = value));
            // Gives the input an expression identifying the bound property, which Blazor input
            // components use for field identification in forms.
            builder.AddAttribute(16, "ValueExpression", (Expression<Func<int>>)(() => ViewModel.DepartmentId));
            // Popup settings are passed as a child render fragment; Height auto lets the popup
            // size to its list instead of a fixed height.
            builder.AddAttribute(17, "DropDownListSettings", (RenderFragment)(settings =>
            {
                settings.OpenComponent<DropDownListPopupSettings>(18);
                settings.AddAttribute(19, "Height", "auto");
                settings.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "fixed-filters-item ml-10");
            builder.AddContent(22, "Start Date");
            // DateTime is non-nullable here, so the picker always holds a date and cannot be
            // cleared to empty.
            builder.OpenComponent<TelerikDatePicker<DateTime>>(23);
            builder.AddAttribute(24, "Format", "MM/dd/yyyy");
            builder.AddAttribute(25, "Id", "startDate");
            builder.AddAttribute(26, "Width", "150px");
            builder.AddAttribute(27, "Value", ViewModel.StartDate);
            // Only updates the view model; the grid is not re-queried until Go calls
            // ApplySettings.
            builder.AddAttribute(28, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, (DateTime value) => ViewModel.StartDate = value));
            builder.AddAttribute(29, "ValueExpression", (Expression<Func<DateTime>>)(() => ViewModel.StartDate));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "fixed-filters-item");
            builder.AddContent(32, "End Date");
            builder.OpenComponent<TelerikDatePicker<DateTime>>(33);
            builder.AddAttribute(34, "Format", "MM/dd/yyyy");
            builder.AddAttribute(35, "Id", "endDate");
            builder.AddAttribute(36, "Width", "150px");
            builder.AddAttribute(37, "Value", ViewModel.EndDate);
            builder.AddAttribute(38, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, (DateTime value) => ViewModel.EndDate = value));
            builder.AddAttribute(39, "ValueExpression", (Expression<Func<DateTime>>)(() => ViewModel.EndDate));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "fixed-filters-item ml-10");
            builder.AddContent(42, "From Amount");
            // Nullable decimal allows an empty box, which the view model receives as null.
            builder.OpenComponent<TelerikNumericTextBox<decimal?>>(43);
            builder.AddAttribute(44, "Min", (decimal?)0m);
            builder.AddAttribute(45, "Max", maxAmount);
            // Three decimals with this format show 1234.5 as 1,234.500, and thousands separators
            // appear only in display.
            builder.AddAttribute(46, "Decimals", 3);
            builder.AddAttribute(47, "Format", "#,##0.000");
            builder.AddAttribute(48, "Id", "fromAmount");
            builder.AddAttribute(49, "Width", "150px");
            builder.AddAttribute(50, "Value", ViewModel.FromAmount);
            builder.AddAttribute(51, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, (decimal? value) => ViewModel.FromAmount = value));
            builder.AddAttribute(52, "ValueExpression", (Expression<Func<decimal?>>)(() => ViewModel.FromAmount));
            builder.CloseComponent();
            builder.CloseElement();

            // Same setup as From Amount, so both ends of the range share the same limits and
            // precision.
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "fixed-filters-item");
            builder.AddContent(55, "To Amount");
            builder.OpenComponent<TelerikNumericTextBox<decimal?>>(56);
            builder.AddAttribute(57, "Min", (decimal?)0m);
            builder.AddAttribute(58, "Max", maxAmount);
            builder.AddAttribute(59, "Decimals", 3);
            builder.AddAttribute(60, "Format", "#,##0.000");
            builder.AddAttribute(61, "Id", "toAmount");
            builder.AddAttribute(62, "Width", "150px");
            builder.AddAttribute(63, "Value", ViewModel.ToAmount);
            builder.AddAttribute(64, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, (decimal? value) => ViewModel.ToAmount = value));
            builder.AddAttribute(65, "ValueExpression", (Expression<Func<decimal?>>)(() => ViewModel.ToAmount));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(66, "div");
            builder.AddAttribute(67, "class", "fixed-filters-item ml-6 pt-24");
            builder.OpenComponent<TelerikButton>(68);
            builder.AddAttribute(69, "Rounded", "full");
            builder.AddAttribute(70, "ThemeColor", "primary");
            // The button only calls ApplySettings; no filter value is read here, because the bound
            // inputs have already copied each change into the view model.
            builder.AddAttribute(71, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.ApplySettings));
            // Non-breaking spaces pad the label, since ordinary spaces at the edges would be
            // collapsed by HTML.
            builder.AddAttribute(72, "ChildContent", (RenderFragment)(content => content.AddContent(73, "\u00A0\u00A0\u00A0Go\u00A0\u00A0\u00A0")));
            builder.CloseComponent();
            builder.OpenElement(74, "span");
            builder.AddAttribute(75, "class", "ml-6");
            builder.OpenComponent<TelerikButton>(76);
            builder.AddAttribute(77, "Rounded", "full");
            // Reset is handed to the view model as is; any refresh after it happens inside the
            // view model.
            builder.AddAttribute(78, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.Reset));
            builder.AddAttribute(79, "ChildContent", (RenderFragment)(content => content.AddContent(80, "\u00A0Reset\u00A0")));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            // Grid
            builder.OpenElement(81, "div");
            builder.AddAttribute(82, "class", "export-1099-list-container");
            // The grid receives only the read callback, export columns, file name and column
            // fragment; the rows themselves never pass through this component.
            builder.OpenComponent<NorroLin<Export1099Item>>(83);
            // Passed as false, so the grid is told not to use its empty-state template when no
            // rows are read.
            builder.AddAttribute(84, "HasEmptyStateTemplate", false);
            builder.AddAttribute(85, "OnReadItems", ViewModel.ReadItemsAction);
            builder.AddAttribute(86, "ExportColumns", ExportColumns);
            // The date part is computed from the local clock at each render, so the exported file
            // name carries the day of the last render, in yyyy-MM-dd form after the 1099-pro.
            // prefix.
            builder.AddAttribute(87, "SpreadsheetExportFileName", "1099-pro." + DateTime.Now.ToString("yyyy-MM-dd"));
            builder.AddAttribute(88, "Columns", (RenderFragment)(columns =>
            {
                // Column definitions for on-screen display come from a separate component,
                // independent of ExportColumns, so changing one does not change the other.
                columns.OpenComponent<Export1099GridColumns>(89);
                columns.CloseComponent();
            }));
            // Must follow every AddAttribute for this component, because attributes have to come
            // before any other frame of an open component.
            builder.AddComponentReferenceCapture(90, component => _grid = (NorroLin<Export1099Item>)component);
            builder.CloseComponent();
            builder.CloseElement();

            // Footer
            builder.OpenElement(91, "div");
            builder.AddAttribute(92, "class", "export-1099-list-footer");
            // Clicking the main part of the split button runs the same handler as the Export to
            // Excel item, so Excel is the default export.
            builder.OpenComponent<TelerikSplitButton>(93);
            builder.AddAttribute(94, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, TriggerExcelExport));
            builder.AddAttribute(95, "Rounded", "full");
            builder.AddAttribute(96, "Class", "primary-transparent");
            builder.AddAttribute(97, "SplitButtonContent", (RenderFragment)(content => content.AddContent(98, "Export")));
            builder.AddAttribute(99, "SplitButtonItems", (RenderFragment)(items =>
            {
                items.OpenComponent<SplitButtonItem>(100);
                items.AddAttribute(101, "Icon", "file-excel");
                // Each item's OnClick is its own callback; the split button's main OnClick above
                // is not reused for items.
                items.AddAttribute(102, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, TriggerExcelExport));
                items.AddAttribute(103, "ChildContent", (RenderFragment)(content => content.AddContent(104, "Export to Excel")));
                items.CloseComponent();

                items.OpenComponent<SplitButtonItem>(105);
                items.AddAttribute(106, "Icon", "file-csv");
                // CSV is reached only through this menu item.
                items.AddAttribute(107, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, TriggerCsvExport));
                items.AddAttribute(108, "ChildContent", (RenderFragment)(content => content.AddContent(109, "Export to CSV")));
                items.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Runs after OnInitialized, so the StateHasChanged delegate is already in place if the
        /// view model asks for a re-render while it initializes.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await ViewModel.InitializeAsync();
        }

        protected override void OnInitialized()
        {
            // Lets the view model request a re-render of this component; it must be set before
            // InitializeAsync runs, which the lifecycle order guarantees.
            ViewModel.StateHasChanged = StateHasChanged;
        }

        protected override void OnAfterRender(bool firstRender)
        {
            // Only the first render copies the reference; later renders keep the grid the view
            // model already holds.
            if (firstRender)
            {
                ViewModel.Grid = _grid;
            }
        }

        /// <summary>
        /// The loader is shown with an empty message before the JavaScript call, and this method
        /// does not wait for the export itself to finish.
        /// </summary>
        private async Task TriggerCsvExport()
        {
            LoaderAccessor.Loader.Show("");
            // The selector must match a button class present in the rendered grid; if nothing
            // matches, the JavaScript side receives a selector that finds no element.
            var selector = ".norrolin-export-csv-button";
            await JsRuntime.InvokeVoidAsync("clickButton", selector);
        }
        
        private async Task TriggerExcelExport()
        {
            // Same flow as the CSV trigger, differing only in the selector passed to clickButton.
            LoaderAccessor.Loader.Show("");
            var selector = ".norrolin-export-excel-button";
            await JsRuntime.InvokeVoidAsync("clickButton", selector);
        }
    }
}
