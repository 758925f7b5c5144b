/*
 * Builds the fee schedule page by hand as a render tree with three parts: a radio group and a farm
 * drop-down that choose where changes apply, a fee grid, and a bulk footer that changes one rate
 * to another. All page state lives in a FeeScheduleListViewModel. The page takes it as a parameter
 * or falls back to an injected one, and initializes it before the first render. After the first
 * render, the page hands the view model its own StateHasChanged and the grid's Rebind, so the view
 * model can redraw the page and reload the grid. Each input writes back to a view model property
 * through its ValueChanged callback.
 */
using System.Linq.Expressions;
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Features.GLBalances.Components;
using LorvoVel.BlazorWasm.Features.GLBalances.ViewModels;
using LorvoVel.Shared.Dtos.FarmDtos;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Threading.Tasks;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.GLBalances;

[Authorize(Policy = "CydeNexUser")]
[Route("/fee-schedule")]
[Route("/feeschedule")]
public class FeeSchedule : ComponentBase
{
    /// <summary>
    /// Added as an attribute on every element so the scoped CSS rules match. The markup strings
    /// below repeat the same token inline, so changing it means changing them too.
    /// </summary>
    private const string CssScope = "b-6bkfmjsqcd";

    [Parameter]
    public FeeScheduleListViewModel ViewModel { get; set; }

    // The view model when the page is opened by its route rather than as the account wizard's step.
    [Inject]
    private FeeScheduleListViewModel DefaultViewModel { get; set; }

    private FeeScheduleGrid _grid;

    protected override async Task OnInitializedAsync()
    {
        // A view model passed in as a parameter is kept, and the injected one is used only when
        // none was supplied.
        ViewModel ??= DefaultViewModel;
        await ViewModel.InitializeAsync();
    }

    protected override void OnAfterRender(bool firstRender)
    {
        // The wiring must wait for the first render. _grid is assigned only by the reference
        // capture in BuildGrid during rendering, so it is still null in OnInitializedAsync.
        if (firstRender)
        {
            ViewModel.StateHasChanged = StateHasChanged;
            ViewModel.RebindData = _grid.Rebind;
        }
    }

    /// <summary>
    /// Sequence numbers are hard-coded and unique across this method and its helpers. The gaps
    /// 10–26, 31–37 and 42–64 belong to BuildScopeSelectors, BuildGrid and BuildBulkFooter. New
    /// frames need numbers that are not already in use, or diffing will mismatch them.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "balance-list");
        builder.AddAttribute(2, CssScope);
        builder.AddMarkupContent(3, "<h1 b-6bkfmjsqcd>Fee Schedule</h1>\n    ");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, CssScope);
        builder.AddMarkupContent(6, "<span b-6bkfmjsqcd>Apply changes to</span>\n        ");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "balance-filter-top");
        builder.AddAttribute(9, CssScope);
        BuildScopeSelectors(builder);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(27, "\n    ");

        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class", "balance-list-container");
        builder.AddAttribute(30, CssScope);
        BuildGrid(builder);
        builder.CloseElement();
        builder.AddMarkupContent(38, "\n    ");

        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "class", "balance-bulk-footer");
        builder.AddAttribute(41, CssScope);
        BuildBulkFooter(builder);
        builder.CloseElement();

        builder.CloseElement();
    }

    private void BuildScopeSelectors(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikRadioGroup<FeeScheduleOption, int>>(10);
        builder.AddAttribute(11, "Data", ViewModel.FeeScheduleOptions);
        builder.AddAttribute(12, "ValueField", "Id");
        builder.AddAttribute(13, "TextField", "Text");
        builder.AddAttribute(14, "Layout", RadioGroupLayout.Vertical);
        builder.AddAttribute(15, "Value", ViewModel.SelectedBalanceOptionId);
        // The callback stores the chosen option on the view model. The ValueExpression on the next
        // line tells the component which property it is bound to.
        builder.AddAttribute(16, "ValueChanged", EventCallback.Factory.Create<int>(this, optionId => ViewModel.SelectedBalanceOptionId = optionId));
        builder.AddAttribute(17, "ValueExpression", (Expression<Func<int>>)(() => ViewModel.SelectedBalanceOptionId));
        builder.CloseComponent();
        builder.AddMarkupContent(18, "\n            ");

        builder.OpenComponent<TelerikDropDownList<FarmOutDto, int>>(19);
        builder.AddAttribute(20, "Data", ViewModel.Farms);
        builder.AddAttribute(21, "TextField", "ShortNameWithInternalId");
        builder.AddAttribute(22, "ValueField", "Id");
        // The flag is read again on every render, so the drop-down is enabled or disabled
        // according to the view model's current state.
        builder.AddAttribute(23, "Enabled", ViewModel.IsSingleFarmOptionEnabled);
        builder.AddAttribute(24, "Value", ViewModel.SelectedFarmId);
        builder.AddAttribute(25, "ValueChanged", EventCallback.Factory.Create<int>(this, farmId => ViewModel.SelectedFarmId = farmId));
        builder.AddAttribute(26, "ValueExpression", (Expression<Func<int>>)(() => ViewModel.SelectedFarmId));
        builder.CloseComponent();
    }

    private void BuildGrid(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FeeScheduleGrid>(31);
        builder.AddAttribute(32, "HasEmptyStateTemplate", false);
        builder.AddAttribute(33, "OnReadItems", ViewModel.ReadItemsAction);
        builder.AddAttribute(34, "OnItemEditAsync", ViewModel.ItemEditAsync);
        // This fragment is forwarded to FeeScheduleGrid, which places it inside its TelerikGrid
        // columns.
        builder.AddAttribute(35, "Columns", (RenderFragment)(columns =>
        {
            columns.OpenComponent<FeeScheduleGridColumns>(36);
            columns.CloseComponent();
        }));
        // Supplies the _grid reference that OnAfterRender passes to the view model as RebindData.
        builder.AddComponentReferenceCapture(37, grid => _grid = (FeeScheduleGrid)grid);
        builder.CloseComponent();
    }

    private void BuildBulkFooter(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(42, "<span b-6bkfmjsqcd>Bulk Change all fees with a rate of:</span>\n        ");

        // Both rate boxes accept 0.00 to 100.00, with two decimals.
        builder.OpenComponent<TelerikNumericTextBox<decimal>>(43);
        builder.AddAttribute(44, "Min", 0m);
        builder.AddAttribute(45, "Max", 100m);
        builder.AddAttribute(46, "Decimals", 2);
        builder.AddAttribute(47, "Value", ViewModel.BulkOldFeeRate);
        builder.AddAttribute(48, "ValueChanged", EventCallback.Factory.Create<decimal>(this, rate => ViewModel.BulkOldFeeRate = rate));
        builder.AddAttribute(49, "ValueExpression", (Expression<Func<decimal>>)(() => ViewModel.BulkOldFeeRate));
        builder.CloseComponent();
        builder.AddMarkupContent(50, "\n        ");
        builder.AddMarkupContent(51, "<span b-6bkfmjsqcd>to</span>\n        ");

        builder.OpenComponent<TelerikNumericTextBox<decimal>>(52);
        builder.AddAttribute(53, "Min", 0m);
        builder.AddAttribute(54, "Max", 100m);
        builder.AddAttribute(55, "Decimals", 2);
        builder.AddAttribute(56, "Value", ViewModel.BulkNewFeeRate);
        builder.AddAttribute(57, "ValueChanged", EventCallback.Factory.Create<decimal>(this, rate => ViewModel.BulkNewFeeRate = rate));
        builder.AddAttribute(58, "ValueExpression", (Expression<Func<decimal>>)(() => ViewModel.BulkNewFeeRate));
        builder.CloseComponent();
        builder.AddMarkupContent(59, "\n        ");

        builder.OpenComponent<TelerikButton>(60);
        builder.AddAttribute(61, "ThemeColor", "primary");
        // The button only calls ApplyBulk. The two rates it works with are already on the view
        // model through the ValueChanged callbacks above.
        builder.AddAttribute(62, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.ApplyBulk));
        builder.AddAttribute(63, "ChildContent", (RenderFragment)(content => content.AddContent(64, "Apply")));
        builder.CloseComponent();
    }
}
