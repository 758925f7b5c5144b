/*
 * Routed page behind the "CydeNexUser" authorization policy that lists GL accounts in a NorroLin
 * grid, with filter clearing, Excel/CSV export and an add/edit window. All state and actions live
 * in the injected GLAccountListViewModel: rendering reads its filter flag, form visibility and
 * add/edit model, and clicks call back into its methods. After the first render the component
 * hands the view model its StateHasChanged and the captured grid, so the view model can only
 * refresh the page or reach the grid from then on. Export clicks do not export directly; they show
 * the loader and call a JavaScript function with a CSS selector.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using LorvoVel.Shared.Utilities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Telerik.Blazor.Common.Export.Excel;
using Telerik.Blazor.Components;
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Features.GLAccounts.Components;
using LorvoVel.BlazorWasm.Features.GLAccounts.ViewModels;
using LorvoVel.BlazorWasm.Shared;

namespace LorvoVel.BlazorWasm.Features.GLAccounts
{
    [Authorize(Policy = "CydeNexUser")]
    [Route("/glaccounts")]
    public class GLAccountList: ComponentBase
    {
        [Inject] private ILoaderAccessor LoaderAccessor { get; set; }
        [Inject] private IJSRuntime JsRuntime { get; set; }
        /// <summary>
        /// Filled by the reference capture during rendering, so it is null until the first render
        /// has finished.
        /// </summary>
        NorroLin<GLAccountGridItemViewModel> _grid;
        [Inject] private GLAccountListViewModel ViewModel { get; set; } = default!;

        /// <summary>
        /// Markup is built by hand, and the integer on each call is a fixed sequence number that
        /// Blazor's diffing uses to match frames between renders. Numbers must stay unique and in
        /// source order, so inserting an element means renumbering rather than reusing values.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "account-list");
            builder.AddMarkupContent(2, "<h1>Chart of Accounts</h1>\n    ");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "global-filters");
            // The clear link exists only while the view model reports active filters. Its sequence
            // numbers 5 to 12 stay reserved even when the block is skipped, which keeps the later
            // frames stable.
            if (ViewModel.HasActiveFilters)
            {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "clear-all-container");
                builder.OpenElement(7, "a");
                builder.AddAttribute(8, "class", "general-link");
                // An empty href keeps the anchor styled as a link, and the preventDefault
                // attribute below stops the click from navigating, so only ClearAllFilters runs.
                builder.AddAttribute(9, "href", "");
                builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.ClearAllFilters));
                builder.AddEventPreventDefaultAttribute(11, "onclick", true);
                builder.AddContent(12, "Clear Filters");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(13, "\n    ");

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "account-list-container");
            builder.OpenComponent<NorroLin<GLAccountGridItemViewModel>>(16);
            builder.AddAttribute(17, "HasEmptyStateTemplate", false);
            // The grid pulls its data through the view model's read action instead of receiving a
            // bound list.
            builder.AddAttribute(18, "OnReadItems", ViewModel.ReadItemsAction);
            builder.AddAttribute(19, "ExportColumns", ExportColumns);
            // Rebuilt on every render from the local clock in yyyy-MM-dd form, so the name
            // reflects the day of the last render.
            builder.AddAttribute(20, "SpreadsheetExportFileName", "gl-chart_" + DateTime.Now.ToString("yyyy-MM-dd"));
            builder.AddAttribute(21, "Columns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<GLAccountsGridColumns>(22);
                // The view model's edit handler is wrapped as an Action<object> delegate, the form
                // in which the columns component takes it.
                columns.AddAttribute(23, "OnItemEdit", new Action<object>(ViewModel.OnItemEditAsync));
                columns.CloseComponent();
            }));
            // Blazor populates the reference after the render batch is applied, which is why the
            // grid is passed to the view model in OnAfterRender and not here.
            builder.AddComponentReferenceCapture(24, value => _grid = (NorroLin<GLAccountGridItemViewModel>)value);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(25, "\n    ");

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "account-list-footer");
            builder.OpenComponent<TelerikSplitButton>(28);
            // The main part of the split button and the Excel menu item both call
            // TriggerExcelExport, so a plain click exports to Excel.
            builder.AddAttribute(29, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, TriggerExcelExport));
            builder.AddAttribute(30, "Rounded", "full");
            builder.AddAttribute(31, "Class", "primary-transparent");
            builder.AddAttribute(32, "SplitButtonContent", (RenderFragment)(content => content.AddContent(33, "Export")));
            builder.AddAttribute(34, "SplitButtonItems", (RenderFragment)(items =>
            {
                items.OpenComponent<SplitButtonItem>(35);
                items.AddAttribute(36, "Icon", "file-excel");
                items.AddAttribute(37, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, TriggerExcelExport));
                items.AddAttribute(38, "ChildContent", (RenderFragment)(text => text.AddContent(39, "Export to Excel")));
                items.CloseComponent();
                items.AddMarkupContent(40, "\n                ");
                items.OpenComponent<SplitButtonItem>(41);
                items.AddAttribute(42, "Icon", "file-csv");
                items.AddAttribute(43, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, TriggerCsvExport));
                items.AddAttribute(44, "ChildContent", (RenderFragment)(text => text.AddContent(45, "Export to CSV")));
                items.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(46, "\n        ");
            builder.OpenComponent<TelerikButton>(47);
            builder.AddAttribute(48, "Rounded", "full");
            builder.AddAttribute(49, "ThemeColor", "primary");
            builder.AddAttribute(50, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.ShowAddForm));
            builder.AddAttribute(51, "ChildContent", (RenderFragment)(text => text.AddContent(52, "Add GL Account")));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(53, "\n\n");

            builder.OpenComponent<TelerikWindow>(54);
            builder.AddAttribute(55, "Width", "600px");
            builder.AddAttribute(56, "Centered", true);
            builder.AddAttribute(57, "Modal", true);
            builder.AddAttribute(58, "Draggable", false);
            builder.AddAttribute(59, "Resizable", false);
            builder.AddAttribute(60, "Height", "calc(100% - 200px)");
            // Visibility is one-way from the view model; the callback below writes the window's
            // own changes back, for example when the Close action hides it.
            builder.AddAttribute(61, "Visible", ViewModel.IsAddEditGLAccountFormVisible);
            builder.AddAttribute(62, "VisibleChanged", EventCallback.Factory.Create<bool>(this, OnVisibleChanged));
            // The title and content fragments read GlAccountAddOrEditViewModel when they render,
            // so they show whichever add/edit model the view model holds at that moment.
            builder.AddAttribute(63, "WindowTitle", (RenderFragment)(title => title.AddContent(64, ViewModel.GlAccountAddOrEditViewModel.Title)));
            builder.AddAttribute(65, "WindowActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<WindowAction>(66);
                actions.AddAttribute(67, "Name", "Close");
                actions.CloseComponent();
            }));
            builder.AddAttribute(68, "WindowContent", (RenderFragment)(content =>
            {
                content.OpenComponent<GLAccountAddOrEdit>(69);
                content.AddAttribute(70, "GLAccount", ViewModel.GlAccountAddOrEditViewModel);
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// If InitializeAsync yields, Blazor renders once before it completes, so the markup above
        /// runs against a view model that may not have finished initializing.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await ViewModel.InitializeAsync();
        }

        protected override void OnAfterRender(bool firstRender)
        {
            // The guard makes the handover happen once; later renders reuse the same delegate and
            // grid instance.
            if (firstRender)
            {
                ViewModel.StateHasChanged = StateHasChanged;
                ViewModel.Grid = _grid;
            }
        }
        
        /// <summary>
        /// Without this write-back the view model would still report the form as visible after the
        /// window closes, and the next render would reopen it.
        /// </summary>
        private void OnVisibleChanged(bool visible)
        {
            ViewModel.IsAddEditGLAccountFormVisible = visible;
        }
        
        /// <summary>
        /// The getter builds a new list on every access, so each render passes the grid a fresh
        /// column set. Every Field comes from ClassMembers.GetMemberName applied to a property
        /// expression, with null replaced by an empty string so the column never carries a null
        /// field. Fee Rate alone sets NumberFormat "0.00", so a rate of 1.5 appears as 1.50.
        /// </summary>
        public IList<ExcelExportableColumn> ExportColumns => new List<ExcelExportableColumn>()
        {
            new()
            {
                Title = "GL Account Number",
                Field = ClassMembers.GetMemberName<GLAccountGridItemViewModel>(x => x.Dto.Number) ?? ""
            },
            new()
            {
                Title = "GL Account Type",
                Field = ClassMembers.GetMemberName<GLAccountGridItemViewModel>(x => x.Dto.Type.Name) ?? ""
            },
            new()
            {
                Title = "GL Account Name",
                Field = ClassMembers.GetMemberName<GLAccountGridItemViewModel>(x => x.Dto.Name) ?? ""
            },
            new()
            {
                Title = "Statement Line",
                Field = ClassMembers.GetMemberName<GLAccountGridItemViewModel>(x => x.Dto.StatementLine.Name) ?? ""
            },
            new()
            {
                Title = "Inventory",
                Field = ClassMembers.GetMemberName<GLAccountGridItemViewModel>(x => x.Inventory) ?? ""
            },
            new()
            {
                Title = "Non-Farm Level",
                Field = ClassMembers.GetMemberName<GLAccountGridItemViewModel>(x => x.Dto.NonFarmLevel.Name) ?? ""
            },
            new()
            {
                Title = "Summarize",
                Field = ClassMembers.GetMemberName<GLAccountGridItemViewModel>(x => x.Summarize) ?? ""
            },
            new()
            {
                Title = "Operating Account",
                Field = ClassMembers.GetMemberName<GLAccountGridItemViewModel>(x => x.OperatingAccount) ?? ""
            },
            new()
            {
                Title = "Taxable",
                Field = ClassMembers.GetMemberName<GLAccountGridItemViewModel>(x => x.Taxable) ?? ""
            },
            new()
            {
                Title = "Tax Worksheet",
                Field = ClassMembers.GetMemberName<GLAccountGridItemViewModel>(x => x.Dto.TaxWorksheet.Name) ?? ""
            },
            new()
            {
                Title = "Budget Summary",
                Field = ClassMembers.GetMemberName<GLAccountGridItemViewModel>(x => x.BudgetSummary) ?? ""
            },
            new()
            {
                Title = "Fee Rate",
                Field = ClassMembers.GetMemberName<GLAccountGridItemViewModel>(x => x.Dto.FeeRate) ?? "",
                NumberFormat = "0.00"
            },
            new()
            {
                Title = "1099 MISC",
                Field = ClassMembers.GetMemberName<GLAccountGridItemViewModel>(x => x.Misc1099) ?? ""
            }
        };
        
        /// <summary>
        /// The loader is shown first, then a JavaScript function named clickButton is called with
        /// the selector of the grid's CSV export button, so the export itself runs through the
        /// grid's own export path.
        /// </summary>
        private async Task TriggerCsvExport()
        {
            LoaderAccessor.Loader.Show();
            const string csvExportGridButtonGridClass = ".norrolin-export-csv-button";
            await JsRuntime.InvokeVoidAsync("clickButton", csvExportGridButtonGridClass);
        }
        
        private async Task TriggerExcelExport()
        {
            // Same sequence as the CSV export, but targeting the grid's Excel export button
            // selector.
            LoaderAccessor.Loader.Show();
            const string excelExportGridButtonGridClass = ".norrolin-export-excel-button";
            await JsRuntime.InvokeVoidAsync("clickButton", excelExportGridButtonGridClass);
        }
    }
}
