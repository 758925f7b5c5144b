/*
 * Builds the accounts page by hand with a Blazor render tree: a heading, two drop-down filters, a
 * grid and a footer with export and add buttons. Most state and behaviour live in the injected
 * AccountListViewModel. The drop-downs write their selections into it and call its filter-changed
 * action, the grid reads rows through its read action, and grid row actions go to its handlers.
 * The component gives the view model its StateHasChanged delegate during initialization and, after
 * the first render, the captured grid reference. The export buttons show the shared loader and
 * then ask JavaScript to click an export button found by CSS selector.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Features.Accounts.Components;
using LorvoVel.BlazorWasm.Features.Accounts.ViewModels;
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Utilities;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.JSInterop;
using Telerik.Blazor.Common.Export.Excel;

using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Accounts
{
    /// <summary>
    /// Only users who satisfy the named authorization policy can reach the page at /accounts.
    /// </summary>
    [Authorize(Policy = "CydeNexUser")]
    [Route("/accounts")]
    public class AccountList : ComponentBase
    {
        /// <summary>
        /// Added as a valueless attribute to every HTML element this component emits, so styles
        /// keyed on that attribute match only this page's markup.
        /// </summary>
        private const string ScopeId = "b-3mt7ctywvz";

        [Inject] private ILoaderAccessor LoaderAccessor { get; set; }
        [Inject] private IJSRuntime JsRuntime { get; set; }
        [Inject] private NavigationManager NavigationManager { get; set; }
        [Inject] private AccountListViewModel ViewModel { get; set; }

        /// <summary>
        /// Set by the component reference capture during rendering, so it is null until the first
        /// render has finished.
        /// </summary>
        private NorroLin<AccountsGridItemViewModel> _grid;

        /// <summary>
        /// The getter builds a new list on each read, and each render passes that list to the grid.
        /// Each Field is the member path taken from the lambda, so renaming a view model or DTO
        /// property also changes the exported field. A null name from GetMemberName becomes an
        /// empty string.
        /// </summary>
        public IList<ExcelExportableColumn> ExportColumns =>
            new List<ExcelExportableColumn>
            {
                new()
                {
                    Title = "Department",
                    Field = ClassMembers.GetMemberName((AccountsGridItemViewModel x) => x.Dto.Department.Name) ?? ""
                },
                new()
                {
                    Title = "Officer",
                    Field = ClassMembers.GetMemberName((AccountsGridItemViewModel x) => x.Dto.AccountOfficer.Name) ?? ""
                },
                new()
                {
                    Title = "Account Short Name",
                    Field = ClassMembers.GetMemberName((AccountsGridItemViewModel x) => x.Dto.ShortName) ?? ""
                },
                new()
                {
                    Title = "Account Number",
                    Field = ClassMembers.GetMemberName((AccountsGridItemViewModel x) => x.Dto.InternalId) ?? ""
                },
                new()
                {
                    Title = "Cash",
                    Field = ClassMembers.GetMemberName((AccountsGridItemViewModel x) => x.Cash) ?? ""
                },
                new()
                {
                    Title = "Invested Cash",
                    Field = ClassMembers.GetMemberName((AccountsGridItemViewModel x) => x.InvestedCash) ?? ""
                },
                new()
                {
                    Title = "Total Cash",
                    Field = ClassMembers.GetMemberName((AccountsGridItemViewModel x) => x.TotalCash) ?? ""
                },
                new()
                {
                    Title = "Future Dated",
                    Field = ClassMembers.GetMemberName((AccountsGridItemViewModel x) => x.FutureDated) ?? ""
                },
                new()
                {
                    Title = "Status",
                    Field = ClassMembers.GetMemberName((AccountsGridItemViewModel x) => x.Dto.AccountStatus.Name) ?? ""
                },
                new()
                {
                    Title = "Notes",
                    Field = ClassMembers.GetMemberName((AccountsGridItemViewModel x) => x.Dto.Notes) ?? ""
                },
                new()
                {
                    Title = "Date Opened",
                    Field = ClassMembers.GetMemberName((AccountsGridItemViewModel x) => x.DateOpened) ?? ""
                },
                new()
                {
                    Title = "Acct Type",
                    Field = ClassMembers.GetMemberName((AccountsGridItemViewModel x) => x.Dto.AccountType.Name) ?? ""
                },
                new()
                {
                    Title = "Tax Year",
                    Field = ClassMembers.GetMemberName((AccountsGridItemViewModel x) => x.Dto.TaxYearEndMonth) ?? ""
                },
                new()
                {
                    Title = "MM Security",
                    Field = ClassMembers.GetMemberName((AccountsGridItemViewModel x) => x.Dto.Security.DisplayName) ?? ""
                },
                new()
                {
                    Title = "Fee Rate",
                    Field = ClassMembers.GetMemberName((AccountsGridItemViewModel x) => x.Dto.FeeRate) ?? ""
                },
                new()
                {
                    Title = "Auto or Manual Fee",
                    Field = ClassMembers.GetMemberName((AccountsGridItemViewModel x) => x.AutoOrManualFee) ?? ""
                },
                new ()
                {
                    Title = "Why Open",
                    Field = ClassMembers.GetMemberName((AccountsGridItemViewModel x) => x.Dto.OpenReason.Name) ?? ""
                },
                new ()
                {
                    Title = "Why Closed",
                    Field = ClassMembers.GetMemberName((AccountsGridItemViewModel x) => x.Dto.CloseReason.Name) ?? ""
                },
                new ()
                {
                    Title = "Date Closed",
                    Field = ClassMembers.GetMemberName((AccountsGridItemViewModel x) => x.DateClosed) ?? ""
                },
                new ()
                {
                    Title = "Estimated Annual Fee",
                    Field = ClassMembers.GetMemberName((AccountsGridItemViewModel x) => x.EstimatedAnnualFee) ?? ""
                }
            }; 

        /// <summary>
        /// Sequence numbers are hand-assigned and rise through the whole method, nested fragments
        /// included, so the renderer can diff by position. Any new element or attribute needs its
        /// own number, and the existing numbers should not be reused or reordered.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "account-list");
            // The scope attribute is repeated on each element rather than inherited, so it must be
            // added to any new element that needs the scoped styles.
            builder.AddAttribute(2, ScopeId);

            builder.OpenElement(3, "h1");
            builder.AddAttribute(4, ScopeId);
            builder.AddContent(5, "Accounts");
            builder.CloseElement();

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "global-filters");
            builder.AddAttribute(8, ScopeId);

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "global-filters-item");
            builder.AddAttribute(11, ScopeId);
            builder.AddContent(12, "Department ");
            // Department filter over BankDto items, showing Name and binding the int Id.
            builder.OpenComponent<TelerikDropDownList<BankDto, int>>(13);
            builder.AddAttribute(14, "Data", ViewModel.Departments);
            builder.AddAttribute(15, "Filterable", false);
            builder.AddAttribute(16, "DefaultText", "(All)");
            builder.AddAttribute(17, "TextField", "Name");
            builder.AddAttribute(18, "ValueField", "Id");
            // OnChange runs the view model's filter-changed action, which is separate from the
            // ValueChanged handler that only stores the selection.
            builder.AddAttribute(19, "OnChange", EventCallback.Factory.Create<object>(this, ViewModel.GlobalFilterChangedAction));
            builder.AddAttribute(20, "Value", ViewModel.SelectedDepartment);
            // Value, ValueChanged and ValueExpression together form a two-way binding on
            // SelectedDepartment. Without ValueChanged the selection would never reach the view
            // model.
            builder.AddAttribute(21, "ValueChanged", EventCallback.Factory.Create<int>(this, value =>
            {
                ViewModel.SelectedDepartment = value;
            }));
            builder.AddAttribute(22, "ValueExpression", (Expression<Func<int>>)(() => ViewModel.SelectedDepartment));
            // Popup settings are passed as a child fragment. Height auto sizes the list to its
            // items.
            builder.AddAttribute(23, "DropDownListSettings", (RenderFragment)(settings =>
            {
                settings.OpenComponent<DropDownListPopupSettings>(24);
                settings.AddAttribute(25, "Height", "auto");
                settings.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "global-filters-item");
            builder.AddAttribute(28, ScopeId);
            builder.AddContent(29, "Officer ");
            // Officer filter, built on the same pattern as the department filter but bound to
            // SelectedOfficer over UserOutDto items.
            builder.OpenComponent<TelerikDropDownList<UserOutDto, int>>(30);
            builder.AddAttribute(31, "Data", ViewModel.Officers);
            builder.AddAttribute(32, "Filterable", false);
            builder.AddAttribute(33, "DefaultText", "(All)");
            builder.AddAttribute(34, "TextField", "Name");
            builder.AddAttribute(35, "ValueField", "Id");
            builder.AddAttribute(36, "OnChange", EventCallback.Factory.Create<object>(this, ViewModel.GlobalFilterChangedAction));
            builder.AddAttribute(37, "Value", ViewModel.SelectedOfficer);
            builder.AddAttribute(38, "ValueChanged", EventCallback.Factory.Create<int>(this, value =>
            {
                ViewModel.SelectedOfficer = value;
            }));
            builder.AddAttribute(39, "ValueExpression", (Expression<Func<int>>)(() => ViewModel.SelectedOfficer));
            builder.AddAttribute(40, "DropDownListSettings", (RenderFragment)(settings =>
            {
                settings.OpenComponent<DropDownListPopupSettings>(41);
                settings.AddAttribute(42, "Height", "auto");
                settings.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            // The clear link is rendered only while the view model reports active filters. Because
            // it is inside a conditional block, the numbers 43 to 52 are simply absent from the
            // tree when it is skipped.
            if (ViewModel.HasActiveFilters)
            {
                builder.OpenElement(43, "div");
                builder.AddAttribute(44, "class", "clear-all-container");
                builder.AddAttribute(45, ScopeId);
                builder.OpenElement(46, "a");
                builder.AddAttribute(47, "class", "general-link");
                // An empty href keeps the anchor styled as a link. Preventing the default click
                // below stops the browser from following it, so only ClearAllFilters runs.
                builder.AddAttribute(48, "href", "");
                builder.AddAttribute(49, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.ClearAllFilters));
                builder.AddEventPreventDefaultAttribute(50, "onclick", true);
                builder.AddAttribute(51, ScopeId);
                builder.AddContent(52, "Clear Filters");
                builder.CloseElement();
                builder.CloseElement();
            }

            // Closes the filter bar, so the clear link sits inside it next to the drop-downs.
            builder.CloseElement();

            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "account-list-container");
            builder.AddAttribute(55, ScopeId);
            // The grid takes its rows from the view model's read action and has no empty-state
            // template.
            builder.OpenComponent<NorroLin<AccountsGridItemViewModel>>(56);
            builder.AddAttribute(57, "HasEmptyStateTemplate", false);
            builder.AddAttribute(58, "OnReadItems", ViewModel.ReadItemsAction);
            builder.AddAttribute(59, "ExportColumns", ExportColumns);
            // The file name uses the local clock's year-month-day and is computed again on every
            // render, so it reflects the date when the page last rendered.
            builder.AddAttribute(60, "SpreadsheetExportFileName", "accounts-" + DateTime.Now.ToString("yyyy-MM-dd"));
            // Row edit, view and add-farm actions are cast to Action<object> and passed to the
            // column component, which calls back into the view model.
            builder.AddAttribute(61, "Columns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<AccountsGridColumns>(62);
                columns.AddAttribute(63, "OnItemEdit", (Action<object>)ViewModel.OnItemEditAsync);
                columns.AddAttribute(64, "OnItemView", (Action<object>)ViewModel.OnItemViewAsync);
                columns.AddAttribute(65, "OnAddFarm", (Action<object>)ViewModel.OnAddFarmAsync);
                columns.CloseComponent();
            }));
            // Captures the grid instance each time it renders. It is handed to the view model only
            // in OnAfterRender, because the reference does not exist before then.
            builder.AddComponentReferenceCapture(66, grid => _grid = (NorroLin<AccountsGridItemViewModel>)grid);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(67, "div");
            builder.AddAttribute(68, "class", "account-list-footer");
            builder.AddAttribute(69, ScopeId);

            // The split button's main area and its Excel item both call TriggerExcelExport, so
            // clicking Export without opening the menu produces an Excel file.
            builder.OpenComponent<TelerikSplitButton>(70);
            builder.AddAttribute(71, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, TriggerExcelExport));
            builder.AddAttribute(72, "Rounded", "full");
            builder.AddAttribute(73, "Class", "primary-transparent");
            builder.AddAttribute(74, "SplitButtonContent", (RenderFragment)(content =>
            {
                content.AddContent(75, "Export");
            }));
            builder.AddAttribute(76, "SplitButtonItems", (RenderFragment)(items =>
            {
                items.OpenComponent<SplitButtonItem>(77);
                items.AddAttribute(78, "Icon", "file-excel");
                items.AddAttribute(79, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, TriggerExcelExport));
                items.AddAttribute(80, "ChildContent", (RenderFragment)(text => text.AddContent(81, "Export to Excel")));
                items.CloseComponent();

                items.OpenComponent<SplitButtonItem>(82);
                items.AddAttribute(83, "Icon", "file-csv");
                items.AddAttribute(84, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, TriggerCsvExport));
                items.AddAttribute(85, "ChildContent", (RenderFragment)(text => text.AddContent(86, "Export to CSV")));
                items.CloseComponent();
            }));
            builder.CloseComponent();

            // Opens the create-account page.
            builder.OpenComponent<TelerikButton>(87);
            builder.AddAttribute(88, "Rounded", "full");
            builder.AddAttribute(89, "ThemeColor", "primary");
            builder.AddAttribute(90, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnNewAccount));
            builder.AddAttribute(91, "ChildContent", (RenderFragment)(text => text.AddContent(92, "Add Account")));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Awaits the view model's setup. OnInitialized runs before this, so the view model already
        /// has StateHasChanged and can request re-renders while it loads.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await ViewModel.InitializeAsync();
        }

        protected override void OnInitialized()
        {
            // Gives the view model a way to re-render this component when its own state changes,
            // for example after filters or data load.
            ViewModel.StateHasChanged = StateHasChanged;
        }

        protected override void OnAfterRender(bool firstRender)
        {
            // The guard limits the hand-off to the first render. Assigning on every render would
            // repeat work, and assigning earlier would pass null.
            if (firstRender)
            {
                ViewModel.Grid = _grid;
            }
        }

        private void OnNewAccount()
        {
            // The two false arguments give an in-app navigation without a full page reload and add
            // a normal history entry.
            NavigationManager.NavigateTo("/account/create", false, false);
        }

        private async Task TriggerCsvExport()
        {
            // The loader is shown before the JavaScript call so it is visible while the export
            // runs. Nothing in this method hides it again.
            LoaderAccessor.Loader.Show();
            var selector = ".norrolin-export-csv-button";
            // Calls the page's JavaScript clickButton with a CSS selector, so the export happens
            // through whatever element carries that class.
            await JsRuntime.InvokeVoidAsync("clickButton", selector);
        }

        private async Task TriggerExcelExport()
        {
            // Same flow as the CSV export, but the selector targets the Excel export button.
            LoaderAccessor.Loader.Show();
            var selector = ".norrolin-export-excel-button";
            await JsRuntime.InvokeVoidAsync("clickButton", selector);
        }
    }
}
