/*
 * Renders a routed budgeting page whose state and behavior live in an injected
 * BudgetListViewModel; the component itself only binds controls to that view model. Filter
 * controls for department, officer, budget year, account and farm write their values back into the
 * view model, and the two dropdowns and the checkbox also fire its GlobalFilterChangedAction. A
 * grid pulls its rows through ReadItemsAction and reports in-cell edits to OnItemEdit. The footer
 * buttons call the view model's confirm and cancel handlers or open a crop income window with the
 * current filter values. On initialization the view model receives this component's
 * StateHasChanged and is initialized, and after the first render it receives the captured grid
 * reference.
 */
using LorvoVel.BlazorWasm.Features.Budgeting.ViewModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;
using Telerik.Blazor.Components.Grid;
using LorvoVel.BlazorWasm.Features.Budgeting.Components;
using LorvoVel.BlazorWasm.Features.Components.Grids;
using Microsoft.JSInterop;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.Blazor.Common.Export.Excel;

namespace LorvoVel.BlazorWasm.Features.Budgeting;

/// <summary>
/// The page answers at /budgeting and carries an authorization requirement for the CydeNexUser
/// policy.
/// </summary>
[Route("/budgeting")]
[Authorize(Policy = "CydeNexUser")]
public class BudgetList : ComponentBase
{
    /// <summary>
    /// Builds the whole page markup. The first number in each builder call is a sequence number
    /// that Blazor uses to match nodes between renders, so it must be a constant tied to its
    /// position in the code, never computed at runtime. Calls inside the loop reuse the same
    /// numbers on every iteration. Every element also gets the same extra attribute, which ties it
    /// to this component's scoped stylesheet.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "budget-list");
        __builder.AddAttribute(2, "b-c51po5azeq");
        __builder.AddMarkupContent(3, "<h1 b-c51po5azeq>Modify Budget by GL Account</h1>\n    ");
        __builder.OpenElement(4, "div");
        __builder.AddAttribute(5, "class", "global-filters");
        __builder.AddAttribute(6, "b-c51po5azeq");
        __builder.OpenElement(7, "div");
        __builder.AddAttribute(8, "class", "global-filters-item");
        __builder.AddAttribute(9, "b-c51po5azeq");
        __builder.AddMarkupContent(10, "\n            Department\n            ");
        // Department dropdown whose value is two-way bound to ViewModel.SelectedDepartment: the
        // int? callback assigns each new value back, and the lambda expression names the bound
        // property. A separate object-typed callback calls GlobalFilterChangedAction, so a new
        // department also reaches the view model's filter handling. The child fragment sets the
        // popup height to auto.
        __Blazor.LorvoVel.BlazorWasm.Features.Budgeting.BudgetList.TypeInference.CreateTelerikDropDownList_0(__builder, 11, 12, ViewModel.Departments, 13, false, 14, "(All)", 15, "Name", 16, "Id", 17, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<object>(this, ViewModel.GlobalFilterChangedAction), 18, ViewModel.SelectedDepartment, 19, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<int?>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => ViewModel.SelectedDepartment = __value, ViewModel.SelectedDepartment)), 20, () => ViewModel.SelectedDepartment, 21, (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenComponent<Telerik.Blazor.Components.DropDownListPopupSettings>(22);
            __builder2.AddAttribute(23, "Height", "auto");
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseElement();
        __builder.AddMarkupContent(24, "\n        ");
        __builder.OpenElement(25, "div");
        __builder.AddAttribute(26, "class", "global-filters-item");
        __builder.AddAttribute(27, "b-c51po5azeq");
        __builder.AddMarkupContent(28, "\n            Officer\n            ");
        // Officer dropdown, wired the same way as the department one but bound to SelectedOfficer.
        // The same officer value also feeds the account lookup below as its OfficerId.
        __Blazor.LorvoVel.BlazorWasm.Features.Budgeting.BudgetList.TypeInference.CreateTelerikDropDownList_1(__builder, 29, 30, ViewModel.Officers, 31, false, 32, "(All)", 33, "Name", 34, "Id", 35, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<object>(this, ViewModel.GlobalFilterChangedAction), 36, ViewModel.SelectedOfficer, 37, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<int?>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => ViewModel.SelectedOfficer = __value, ViewModel.SelectedOfficer)), 38, () => ViewModel.SelectedOfficer, 39, (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenComponent<Telerik.Blazor.Components.DropDownListPopupSettings>(40);
            __builder2.AddAttribute(41, "Height", "auto");
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseElement();
        __builder.AddMarkupContent(42, "\n        ");
        __builder.OpenElement(43, "div");
        __builder.AddAttribute(44, "class", "global-filters-item");
        __builder.AddAttribute(45, "b-c51po5azeq");
        __builder.AddMarkupContent(46, "\n            * Budget Year\n            ");
        // Budget year box bound to ViewModel.BudgetYear and given ViewModel.MinYear and
        // ViewModel.MaxYear. Unlike the dropdowns it has no GlobalFilterChangedAction callback, so
        // any reaction to a year change has to come from the view model itself.
        __Blazor.LorvoVel.BlazorWasm.Features.Budgeting.BudgetList.TypeInference.CreateTelerikNumericTextBox_2<int?>(__builder, 47, 48, ViewModel.MinYear, 49, ViewModel.MaxYear, 50, " ", 51, "budgetYear", 52, ViewModel.BudgetYear, 53, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<int?>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => ViewModel.BudgetYear = __value, ViewModel.BudgetYear)), 54, () => ViewModel.BudgetYear);
        __builder.CloseElement();
        __builder.AddMarkupContent(55, "\n        ");
        __builder.OpenElement(56, "div");
        __builder.AddAttribute(57, "class", "global-filters-item");
        __builder.AddAttribute(58, "b-c51po5azeq");
        __builder.AddMarkupContent(59, "\n            * Account\n            ");
        // Account lookup that receives the current officer and department and binds the chosen
        // account to ViewModel.AccountId, a non-nullable int. It also binds DepartmentId both
        // ways, so picking an account can write a department back into SelectedDepartment; the
        // department dropdown then shows that value on the next render. Neither change here calls
        // GlobalFilterChangedAction.
        __builder.OpenComponent<LorvoVel.BlazorWasm.Features.Components.Autocomplete>(60);
        __builder.AddAttribute(61, "RouteEntity", (string)("account"));
        __builder.AddAttribute(62, "Id", (string)("account"));
        __builder.AddAttribute(63, "OfficerId", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int?>(ViewModel.SelectedOfficer));
        __builder.AddAttribute(64, "IgnoreStatus", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool?>(false));
        __builder.AddAttribute(65, "Placeholder", (string)("Choose an Account..."));
        __builder.AddAttribute(66, "SelectedId", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(ViewModel.AccountId));
        __builder.AddAttribute(67, "SelectedIdChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<int>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<int>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => ViewModel.AccountId = __value, ViewModel.AccountId))));
        __builder.AddAttribute(68, "DepartmentId", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int?>(ViewModel.SelectedDepartment));
        __builder.AddAttribute(69, "DepartmentIdChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<int?>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<int?>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => ViewModel.SelectedDepartment = __value, ViewModel.SelectedDepartment))));
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.AddMarkupContent(70, "\n        ");
        __builder.OpenElement(71, "div");
        __builder.AddAttribute(72, "class", "global-filters-item");
        __builder.AddAttribute(73, "b-c51po5azeq");
        __builder.AddMarkupContent(74, "\n            Farm\n            ");
        // Farm lookup that receives the selected account as AccountId. It binds through the
        // nullable SelectedIdNullable pair, so SelectedFarm can hold null.
        __builder.OpenComponent<LorvoVel.BlazorWasm.Features.Components.Autocomplete>(75);
        __builder.AddAttribute(76, "RouteEntity", (string)("farm"));
        __builder.AddAttribute(77, "Id", (string)("farm"));
        __builder.AddAttribute(78, "Placeholder", (string)("-"));
        __builder.AddAttribute(79, "AccountId", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int?>(ViewModel.AccountId));
        __builder.AddAttribute(80, "SelectedIdNullable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int?>(ViewModel.SelectedFarm));
        __builder.AddAttribute(81, "SelectedIdNullableChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<int?>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<int?>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => ViewModel.SelectedFarm = __value, ViewModel.SelectedFarm))));
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(82, "\n    ");
        __builder.OpenElement(83, "div");
        __builder.AddAttribute(84, "class", "summary-container");
        __builder.AddAttribute(85, "b-c51po5azeq");
        // Emits one summary block per entry in ViewModel.SummaryItems, in list order; with an
        // empty list the container holds only the optional clear link. Label and Value are added
        // through AddContent, so they render as text, not as markup.
        foreach (var item in ViewModel.SummaryItems)
        {
            __builder.OpenElement(86, "div");
            __builder.AddAttribute(87, "class", "summary-item");
            __builder.AddAttribute(88, "b-c51po5azeq");
            __builder.OpenElement(89, "div");
            __builder.AddAttribute(90, "class", "summary-item-label");
            __builder.AddAttribute(91, "b-c51po5azeq");
            __builder.OpenElement(92, "span");
            __builder.AddAttribute(93, "b-c51po5azeq");
            __builder.AddContent(94, item.Label);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(95, "\n                ");
            __builder.OpenElement(96, "div");
            __builder.AddAttribute(97, "class", "summary-item-value");
            __builder.AddAttribute(98, "b-c51po5azeq");
            __builder.OpenElement(99, "span");
            __builder.AddAttribute(100, "b-c51po5azeq");
            __builder.AddContent(101, item.Value);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }
        // The clear link appears only while HasActiveFilters is true, and it sits inside the
        // summary container after the items.
        if (ViewModel.HasActiveFilters)
        {
            __builder.OpenElement(102, "div");
            __builder.AddAttribute(103, "class", "clear-all-container");
            __builder.AddAttribute(104, "b-c51po5azeq");
            __builder.OpenElement(105, "a");
            __builder.AddAttribute(106, "class", "general-link");
            // The anchor carries an empty href, and the prevent-default flag below stops the
            // browser from navigating on click, so a click only runs ClearAllFilters.
            __builder.AddAttribute(107, "href", "");
            __builder.AddAttribute(108, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, __e => ViewModel.ClearAllFilters()));
            Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventPreventDefaultAttribute(__builder, 109, "onclick", true);
            __builder.AddAttribute(110, "b-c51po5azeq");
            __builder.AddContent(111, "Clear Filters");
            __builder.CloseElement();
            __builder.CloseElement();
        }
        __builder.CloseElement();
        __builder.AddMarkupContent(112, "\n    ");
        __builder.OpenElement(113, "div");
        __builder.AddAttribute(114, "class", "budget-list-container");
        __builder.AddAttribute(115, "b-c51po5azeq");
        // The grid does not get rows directly: it calls ReadItemsAction with each read request and
        // awaits the returned task. Cells are edited in place, and each update goes to OnItemEdit,
        // which is passed as an Action rather than a task-returning delegate, so the grid has
        // nothing to await from it. Column definitions come from the BudgetListGridColumns
        // component, and the empty-state template is turned off.
        __builder.OpenComponent<LorvoVel.BlazorWasm.Features.Components.Grids.NorroLin<Features.Budgeting.ViewModels.BudgetListGridItemViewModel>>(116);
        __builder.AddAttribute(117, "HasEmptyStateTemplate", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
        __builder.AddAttribute(118, "OnReadItems", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Func<Telerik.Blazor.Components.GridReadEventArgs, System.Threading.Tasks.Task>>(ViewModel.ReadItemsAction));
        __builder.AddAttribute(119, "EditMode", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Telerik.Blazor.GridEditMode>(Telerik.Blazor.GridEditMode.Incell));
        __builder.AddAttribute(120, "OnUpdate", new System.Action<Telerik.Blazor.Components.GridCommandEventArgs>(ViewModel.OnItemEdit));
        __builder.AddAttribute(121, "ExportColumns", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.IList<Telerik.Blazor.Common.Export.Excel.ExcelExportableColumn>>(this.ExportColumns));
        __builder.AddAttribute(122, "Sortable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
        // The export file name is rebuilt at each render from the local clock, as the budgets-
        // prefix followed by the date in year-month-day form.
        __builder.AddAttribute(123, "SpreadsheetExportFileName", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((string)("budgets-" + System.DateTime.Now.ToString("yyyy-MM-dd"))));
        __builder.AddAttribute(124, "Columns", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenComponent<LorvoVel.BlazorWasm.Features.Budgeting.Components.BudgetListGridColumns>(125);
            __builder2.CloseComponent();
        }
        ));
        // The grid instance is stored in _grid only when the render tree is applied. That is why
        // OnAfterRender, not OnInitializedAsync, hands it to the view model.
        __builder.AddComponentReferenceCapture(126, (__value) => {
            _grid = (LorvoVel.BlazorWasm.Features.Components.Grids.NorroLin<Features.Budgeting.ViewModels.BudgetListGridItemViewModel>)__value;
        }
        );
        __builder.CloseComponent();
        __builder.AddMarkupContent(127, "\n        ");
        __builder.OpenElement(128, "div");
        __builder.AddAttribute(129, "class", "list-all-gls-container");
        __builder.AddAttribute(130, "b-c51po5azeq");
        __builder.OpenElement(131, "div");
        __builder.AddAttribute(132, "class", "list-all-gls-item");
        __builder.AddAttribute(133, "b-c51po5azeq");
        // The checkbox is bound to ViewModel.ListAllGls and, like the dropdowns, also calls
        // GlobalFilterChangedAction when it changes.
        __Blazor.LorvoVel.BlazorWasm.Features.Budgeting.BudgetList.TypeInference.CreateTelerikCheckBox_3(__builder, 134, 135, "RealEstate", 136, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<object>(this, ViewModel.GlobalFilterChangedAction), 137, ViewModel.ListAllGls, 138, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => ViewModel.ListAllGls = __value, ViewModel.ListAllGls)), 139, () => ViewModel.ListAllGls);
        __builder.AddMarkupContent(140, "\n                List All GLs\n            ");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(141, "\n        ");
        __builder.OpenElement(142, "div");
        __builder.AddAttribute(143, "class", "budget-list-footer");
        __builder.AddAttribute(144, "b-c51po5azeq");
        __builder.OpenComponent<Telerik.Blazor.Components.TelerikButton>(145);
        // The filter values are read when the button is clicked, not when the page renders, so the
        // window gets whatever department, officer, account, farm and year are current at that
        // moment. This relies on _modifyBudgetCropIncomeWindow having been captured by an earlier
        // render.
        __builder.AddAttribute(146, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, async () => {
            await _modifyBudgetCropIncomeWindow.OpenAsync(ViewModel.SelectedDepartment, 
                                                 ViewModel.SelectedOfficer,
                                                 ViewModel.AccountId, 
                                                 ViewModel.SelectedFarm,
                                                 ViewModel.BudgetYear);
        }
        )));
        // This button's enabled state is the inverse of Confirm's, so the two are never enabled
        // together within one render. The crop income window can be opened only while SaveEnabled
        // is false.
        __builder.AddAttribute(147, "Enabled", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(!ViewModel.SaveEnabled));
        __builder.AddAttribute(148, "Rounded", (string)("full"));
        __builder.AddAttribute(149, "ThemeColor", (string)("primary"));
        __builder.AddAttribute(150, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.AddContent(151, "Modify Existing Budget - Crop Income");
        }));
        __builder.CloseComponent();
        __builder.AddMarkupContent(152, "\n            ");
        __builder.OpenComponent<Telerik.Blazor.Components.TelerikButton>(153);
        // Cancel calls CancelBudgetEdit and is enabled by its own flag, CancelEnabled, independent
        // of SaveEnabled.
        __builder.AddAttribute(154, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ViewModel.CancelBudgetEdit)));
        __builder.AddAttribute(155, "Enabled", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(ViewModel.CancelEnabled));
        __builder.AddAttribute(156, "Class", (string)("primary-link"));
        __builder.AddAttribute(157, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.AddContent(158, "Cancel");
        }));
        __builder.CloseComponent();
        __builder.AddMarkupContent(159, "\n            ");
        __builder.OpenComponent<Telerik.Blazor.Components.TelerikButton>(160);
        // Confirm calls ConfirmBudgetEditing and is enabled exactly when SaveEnabled is true.
        __builder.AddAttribute(161, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ViewModel.ConfirmBudgetEditing)));
        __builder.AddAttribute(162, "Enabled", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(ViewModel.SaveEnabled));
        __builder.AddAttribute(163, "Rounded", (string)("full"));
        __builder.AddAttribute(164, "ThemeColor", (string)("primary"));
        __builder.AddAttribute(165, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.AddContent(166, "Confirm");
        }));
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(167, "\n\n");
        // The crop income window is rendered once at the end of the page, outside the budget list
        // container. It is driven only through the reference captured just below.
        __builder.OpenComponent<LorvoVel.BlazorWasm.Features.Budgeting.ModifyBudgetCropIncomeWindow>(168);
        __builder.AddComponentReferenceCapture(169, (__value) => {
            _modifyBudgetCropIncomeWindow = (LorvoVel.BlazorWasm.Features.Budgeting.ModifyBudgetCropIncomeWindow)__value;
        }
        );
        __builder.CloseComponent();
    }
    /// <summary>
    /// Holds the window component captured during rendering. It is null until the first render, and
    /// the crop income button's click handler uses it.
    /// </summary>
    private ModifyBudgetCropIncomeWindow _modifyBudgetCropIncomeWindow { get; set; }

    [Inject]
    IJSRuntime JsRuntime { get; set; }

    /// <summary>
    /// Each read builds a new, empty list, so this component passes the grid no export columns.
    /// </summary>
    public IList<ExcelExportableColumn> ExportColumns
    {
        get
        {
            return new List<ExcelExportableColumn>();
        }
    }

    /// <summary>
    /// All page state and handlers come from this injected view model; beyond the two captured
    /// references, the component keeps no state of its own.
    /// </summary>
    [Inject]
    private BudgetListViewModel ViewModel { get; set; }

    //** Overrides */
    protected override async Task OnInitializedAsync()
    {
        // The view model gets this component's StateHasChanged before initialization, so code
        // running during InitializeAsync or later can ask the page to re-render.
        ViewModel.StateHasChanged = StateHasChanged;

        await ViewModel.InitializeAsync();
    }

    protected override void OnAfterRender(bool firstRender)
    {
        // Only the first render assigns Grid, because component reference captures are filled in
        // as that render is applied; before then _grid is null.
        if (firstRender)
        {
            ViewModel.Grid = _grid;
        }
    }

    /** Members */
    private NorroLin<BudgetListGridItemViewModel> _grid;
}
