/*
 * Renders a general-purpose grid for any item type: an optional Clear Filters link above a
 * TelerikGrid whose height, filtering, sorting, paging, selection, editing and export settings
 * come from the base class's parameters. Data is pulled through the parent's OnReadItems handler.
 * Paging and selection round-trip through PageSize, SelectedItems and their change handlers, so
 * each render gives the grid back what it last reported. A toolbar offers Excel and CSV export,
 * and both exporters send their events to the base class, which can replace the exported columns
 * beforehand and hides the loader afterwards.
 */
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text.Json;
using Telerik.Blazor;
using Telerik.Blazor.Common.Export.Excel;
using Telerik.Blazor.Components;
using Telerik.Blazor.Components.Common.Grid.State;
using Telerik.Blazor.Components.Grid;
using Telerik.DataSource;

namespace LorvoVel.BlazorWasm.Features.Components.Grids
{
    public class NorroLin<TItem> : BaseGridComponent<TItem>
    {
        /// <summary>
        /// Sequence numbers stay fixed per position in the tree, including inside the nested
        /// fragments, so that Blazor's diff can line up nodes between renders.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "norrolin");
            // Shown only while the parent reports active filters. Clicking it runs
            // ClearAllFilters, which empties the grid's filter state and rebinds, but
            // HasActiveFilters itself changes only when the parent passes a new value.
            if (HasActiveFilters)
            {
                __builder.OpenElement(2, "div");
                __builder.AddAttribute(3, "class", "norrolin-clear");
                __builder.OpenElement(4, "a");
                __builder.AddAttribute(5, "class", "general-link");
                // The empty href keeps the link styling, and the prevent-default registration on
                // the next call stops the browser from following it.
                __builder.AddAttribute(6, "href", "");
                __builder.AddAttribute(7, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ClearAllFilters));
                Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventPreventDefaultAttribute(__builder, 8, "onclick", true);
                __builder.AddContent(9, "Clear Filters");
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.OpenComponent<Telerik.Blazor.Components.TelerikGrid<TItem>>(10);
            // Height comes from the parameter, which defaults to 100%. A percentage height only
            // takes effect when the containing element has a defined height.
            __builder.AddAttribute(11, "Height", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Height));
            __builder.AddAttribute(12, "Width", "100%");
            __builder.AddAttribute(13, "FilterMode", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Telerik.Blazor.GridFilterMode>(FilterMode));
            __builder.AddAttribute(14, "FilterRowDebounceDelay", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(200));
            __builder.AddAttribute(15, "Sortable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(Sortable));
            __builder.AddAttribute(16, "Pageable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(Pageable));
            // Unlike FarmOperatorsGrid, selection follows the GridSelectionMode parameter, which
            // defaults to Single.
            __builder.AddAttribute(17, "SelectionMode", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Telerik.Blazor.GridSelectionMode>(GridSelectionMode));
            __builder.AddAttribute(18, "ScrollMode", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Telerik.Blazor.GridScrollMode>(Telerik.Blazor.GridScrollMode.Scrollable));
            // The EventCallback has this component as receiver, so this component re-renders once
            // each read handled by the parent completes.
            __builder.AddAttribute(19, "OnRead", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Telerik.Blazor.Components.GridReadEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Telerik.Blazor.Components.GridReadEventArgs>(this, OnReadItems)));
            __builder.AddAttribute(20, "PageSize", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(PageSize));
            __builder.AddAttribute(21, "PageSizeChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<int>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Int32>(this, OnPageSizeChanged)));
            __builder.AddAttribute(22, "Resizable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
            // Passed as a plain Action rather than an EventCallback, so it runs for each row
            // without causing this component to re-render. The default does nothing.
            __builder.AddAttribute(23, "OnRowRender", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Action<Telerik.Blazor.Components.GridRowRenderEventArgs>>(OnRowRenderHandler));
            // The grid reports a new selection, SelectedItemsChanged stores it and tells the
            // parent, and the next render passes it back here. Without that store step, a
            // re-render would restore the previous selection.
            __builder.AddAttribute(24, "SelectedItems", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.IEnumerable<TItem>>(SelectedItems));
            __builder.AddAttribute(25, "SelectedItemsChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Collections.Generic.IEnumerable<TItem>>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Collections.Generic.IEnumerable<TItem>>(this, SelectedItemsChanged)));
            // OnUpdate is wrapped in an EventCallback, so this component re-renders after the
            // parent's update handler returns. The default handler does nothing.
            __builder.AddAttribute(26, "OnUpdate", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Telerik.Blazor.Components.GridCommandEventArgs>(this, OnUpdate));
            __builder.AddAttribute(27, "EditMode", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Telerik.Blazor.GridEditMode>(EditMode));
            // Disabling works only through this CSS class: k-state-disabled when Enabled is false
            // and an empty class otherwise. No other grid setting here reads Enabled.
            __builder.AddAttribute(28, "Class", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Enabled ? "" : "k-state-disabled"));
            // The toolbar buttons issue the grid's built-in ExcelExport and CsvExport commands,
            // and each command runs the matching exporter configured under GridExport below.
            __builder.AddAttribute(29, "GridToolBar", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<Telerik.Blazor.Components.GridCommandButton>(30);
                __builder2.AddAttribute(31, "Command", "ExcelExport");
                __builder2.AddAttribute(32, "Class", "norrolin-export-excel-button");
                __builder2.AddAttribute(33, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.AddContent(34, "Export to Excel");
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddContent(35, "\n            ");
                __builder2.OpenComponent<Telerik.Blazor.Components.GridCommandButton>(36);
                __builder2.AddAttribute(37, "Command", "CsvExport");
                __builder2.AddAttribute(38, "Class", "norrolin-export-csv-button");
                __builder2.AddAttribute(39, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.AddContent(40, "Export to CSV");
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            // AllPages makes each exporter include every page of data, not only the page on
            // screen. Both exporters take their file name from SpreadsheetExportFileName.
            __builder.AddAttribute(41, "GridExport", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<Telerik.Blazor.Components.GridExcelExport>(42);
                __builder2.AddAttribute(43, "FileName", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(SpreadsheetExportFileName));
                __builder2.AddAttribute(44, "AllPages", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                // Before export, the base class may replace the columns with ExportColumns, and
                // after export it hides the loader. For example, if ExportColumns holds two
                // columns while the grid shows five, the file contains only those two.
                __builder2.AddAttribute(45, "OnBeforeExport", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Telerik.Blazor.Components.GridBeforeExcelExportEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Telerik.Blazor.Components.GridBeforeExcelExportEventArgs>(this, OnExcelBeforeExport)));
                __builder2.AddAttribute(46, "OnAfterExport", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Telerik.Blazor.Components.GridAfterExcelExportEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Telerik.Blazor.Components.GridAfterExcelExportEventArgs>(this, OnExcelAfterExport)));
                __builder2.CloseComponent();
                __builder2.AddContent(47, "\n            ");
                __builder2.OpenComponent<Telerik.Blazor.Components.GridCsvExport>(48);
                __builder2.AddAttribute(49, "FileName", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(SpreadsheetExportFileName));
                __builder2.AddAttribute(50, "AllPages", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                // The CSV exporter uses the same shared base handlers, so ExportColumns and the
                // loader behave identically for both formats.
                __builder2.AddAttribute(51, "OnBeforeExport", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Telerik.Blazor.Components.GridBeforeCsvExportEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Telerik.Blazor.Components.GridBeforeCsvExportEventArgs>(this, OnCsvBeforeExport)));
                __builder2.AddAttribute(52, "OnAfterExport", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Telerik.Blazor.Components.GridAfterCsvExportEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Telerik.Blazor.Components.GridAfterCsvExportEventArgs>(this, OnCsvAfterExport)));
                __builder2.CloseComponent();
            }
            ));
            // The pager shows page-number buttons, five at a time, and offers the sizes from the
            // PageSizes parameter, whose default includes the pager's show-all choice.
            __builder.AddAttribute(53, "GridSettings", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<Telerik.Blazor.Components.GridPagerSettings>(54);
                __builder2.AddAttribute(55, "InputType", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Telerik.Blazor.PagerInputType>(Telerik.Blazor.PagerInputType.Buttons));
                __builder2.AddAttribute(56, "PageSizes", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<System.Nullable<System.Int32>>>(PageSizes));
                __builder2.AddAttribute(57, "ButtonCount", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(5));
                __builder2.AddAttribute(58, "Adaptive", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                __builder2.CloseComponent();
            }
            ));
            __builder.AddAttribute(59, "GridColumns", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                // All column definitions come from the parent's Columns fragment, which the
                // parameter marks as required.
                __builder2.AddContent(60, Columns);
            }
            ));
            // Without this capture, Grid stays null, and CurrentPage, RebindAsync and
            // ClearAllFilters cannot reach the grid.
            __builder.AddComponentReferenceCapture(61, (__value) => {
                Grid = (Telerik.Blazor.Components.TelerikGrid<TItem>)__value;
            }
            );
            __builder.CloseComponent();
            __builder.CloseElement();
        }
    }
}
