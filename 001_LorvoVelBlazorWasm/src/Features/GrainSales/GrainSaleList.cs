/*
 * Builds the grain sales page by hand with a RenderTreeBuilder: a row of filters, summary boxes
 * with a link that clears the filters, a data grid, an export button and two modals. Each filter
 * reads its value from ViewModel and writes changes straight back to it, so the filter state lives
 * in the view model. The grid gets its rows by calling ViewModel.ReadGrainSaleItemsAsync. The grid
 * and both modals are captured as references, and both modals' update callbacks lead to
 * ViewModel.Refresh.
 */
using System.Linq.Expressions;
using LorvoVel.BlazorWasm.Features.Components;
using LorvoVel.BlazorWasm.Features.Components.ActualInventory;
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Features.Components.ProjectedYield;
using LorvoVel.BlazorWasm.Features.GrainSales.Components;
using LorvoVel.BlazorWasm.Features.GrainSales.ViewModels;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.GrainSaleDtos;
using LorvoVel.Shared.Dtos.User;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.GrainSales;

public partial class GrainSaleList
{
    /// <summary>
    /// Sequence numbers must stay fixed for each source position so that Blazor's diff can match
    /// frames between renders. Inside each RenderFragment lambda the numbers start again at 0,
    /// because each fragment is built on its own.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "grain-sale-list");

        builder.OpenElement(2, "h1");
        builder.AddContent(3, "Grain Sales Quick View");
        builder.CloseElement();

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "global-filters");

        // Department filter
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "global-filters-item");
        builder.AddContent(8, "Department");
        // Value, ValueChanged and ValueExpression together give what @bind-Value would generate
        // for the dropdown. Because Enabled is false, the list shows its current value but the
        // user cannot pick another.
        builder.OpenComponent<TelerikDropDownList<BankDto, int?>>(9);
        builder.AddAttribute(10, "Data", ViewModel.Departments);
        builder.AddAttribute(11, "Enabled", false);
        builder.AddAttribute(12, "DefaultText", "(All)");
        builder.AddAttribute(13, "TextField", nameof(BankDto.Name));
        builder.AddAttribute(14, "ValueField", nameof(BankDto.Id));
        builder.AddAttribute(15, "Value", ViewModel.DepartmentId);
        // The callback is created with this as receiver, so Blazor re-renders the page after it
        // stores the new value in the view model.
        builder.AddAttribute(16, "ValueChanged",
            EventCallback.Factory.Create<int?>(this, value => ViewModel.DepartmentId = value));
        // The cast is needed because AddAttribute takes an object, and a bare lambda has no type
        // to convert to without it.
        builder.AddAttribute(17, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.DepartmentId));
        builder.AddAttribute(18, "ChildContent", (RenderFragment)(popupBuilder =>
        {
            popupBuilder.OpenComponent<DropDownListPopupSettings>(0);
            popupBuilder.AddAttribute(1, "Height", "auto");
            popupBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        // Officer filter
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "global-filters-item");
        builder.AddContent(21, "Officer");
        builder.OpenComponent<TelerikDropDownList<UserOutDto, int?>>(22);
        builder.AddAttribute(23, "Data", ViewModel.Officers);
        builder.AddAttribute(24, "Enabled", false);
        builder.AddAttribute(25, "DefaultText", "(All)");
        builder.AddAttribute(26, "TextField", nameof(UserOutDto.Name));
        builder.AddAttribute(27, "ValueField", nameof(UserOutDto.Id));
        builder.AddAttribute(28, "Value", ViewModel.OfficerId);
        builder.AddAttribute(29, "ValueChanged",
            EventCallback.Factory.Create<int?>(this, value => ViewModel.OfficerId = value));
        builder.AddAttribute(30, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.OfficerId));
        builder.AddAttribute(31, "ChildContent", (RenderFragment)(popupBuilder =>
        {
            popupBuilder.OpenComponent<DropDownListPopupSettings>(0);
            popupBuilder.AddAttribute(1, "Height", "auto");
            popupBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        // Security filter
        builder.OpenElement(32, "div");
        builder.AddAttribute(33, "class", "global-filters-item");
        builder.AddContent(34, "Security");
        builder.OpenComponent<Autocomplete>(35);
        builder.AddAttribute(36, "RouteEntity", "security");
        // DepartmentId is passed again on each render, so a re-render after a department change
        // also reaches the security lookup.
        builder.AddAttribute(37, "DepartmentId", ViewModel.DepartmentId);
        builder.AddAttribute(38, "SecurityType", (int?)3);
        builder.AddAttribute(39, "SelectedIdNullable", ViewModel.SecurityId);
        // The chosen id goes into ViewModel.SecurityId and comes back through SelectedIdNullable
        // on the next render.
        builder.AddAttribute(40, "SelectedIdNullableChanged",
            EventCallback.Factory.Create<int?>(this, value => ViewModel.SecurityId = value));
        builder.CloseComponent();
        builder.CloseElement();

        // Target percentage filter
        builder.OpenElement(41, "div");
        builder.AddAttribute(42, "class", "global-filters-item");
        builder.AddContent(43, "Target %");
        // Min, Max and Decimals keep the target a whole number from 0 to 100. An empty box leaves
        // TargetPercentage null and shows the "-" placeholder.
        builder.OpenComponent<TelerikNumericTextBox<int?>>(44);
        builder.AddAttribute(45, "Format", "0");
        builder.AddAttribute(46, "Min", (int?)0);
        builder.AddAttribute(47, "Max", (int?)100);
        builder.AddAttribute(48, "Decimals", 0);
        builder.AddAttribute(49, "Placeholder", "-");
        builder.AddAttribute(50, "Value", ViewModel.TargetPercentage);
        builder.AddAttribute(51, "ValueChanged",
            EventCallback.Factory.Create<int?>(this, value => ViewModel.TargetPercentage = value));
        builder.AddAttribute(52, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.TargetPercentage));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();

        // Summary Boxes
        builder.OpenElement(53, "div");
        builder.AddAttribute(54, "class", "summary-container");
        // The page emits one summary box per item, in list order. The same sequence numbers are
        // reused on every pass, which Blazor accepts because each pass comes from the same source
        // positions. With three items, three summary-item divs are emitted. An empty list emits
        // none, but the clear link still renders.
        foreach (SummaryItemDto item in ViewModel.Items)
        {
            builder.OpenElement(55, "div");
            builder.AddAttribute(56, "class", "summary-item");

            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "class", "summary-item-label");
            builder.OpenElement(59, "span");
            builder.AddContent(60, item.Label);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(61, "div");
            builder.AddAttribute(62, "class", "summary-item-value");
            builder.OpenElement(63, "span");
            builder.AddContent(64, item.Value);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        builder.OpenElement(65, "div");
        builder.AddAttribute(66, "class", "clear-all-container");
        builder.OpenElement(67, "a");
        builder.AddAttribute(68, "class", "general-link");
        builder.AddAttribute(69, "href", "");
        // Because the receiver is this, the page re-renders after ViewModel.ClearAllFilters runs.
        builder.AddAttribute(70, "onclick",
            EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.ClearAllFilters));
        // Prevent-default stops the browser from following the empty href, so a click only clears
        // the filters and the page stays put.
        builder.AddEventPreventDefaultAttribute(71, "onclick", true);
        builder.AddContent(72, "Clear Filters");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Grid
        builder.OpenElement(73, "div");
        builder.AddAttribute(74, "class", "grain-sale-list-container");
        // The grid fetches its rows on demand through ViewModel.ReadGrainSaleItemsAsync, passing
        // its GridReadEventArgs.
        builder.OpenComponent<NorroLin<GrainSaleItemViewModel>>(75);
        builder.AddAttribute(76, "HasEmptyStateTemplate", false);
        builder.AddAttribute(77, "OnReadItems",
            (Func<GridReadEventArgs, Task>)ViewModel.ReadGrainSaleItemsAsync);
        // The ExportColumns getter builds a new list on each read, so every render passes a fresh
        // column list.
        builder.AddAttribute(78, "ExportColumns", ExportColumns);
        // The date is taken when the page renders, not when export is clicked. A page left open
        // past midnight keeps the earlier day in the file name until it renders again.
        builder.AddAttribute(79, "SpreadsheetExportFileName", "grain-sales-" + DateTime.Now.ToString("yyyy-MM-dd"));
        builder.AddAttribute(80, "Columns", (RenderFragment)(columnsBuilder =>
        {
            columnsBuilder.OpenComponent<GrainSalesGridColumns>(0);
            columnsBuilder.AddAttribute(1, "OnItemView", (Action<object>)ViewModel.OnItemViewAsync);
            columnsBuilder.AddAttribute(2, "OnItemEdit", (Action<object>)ViewModel.OnItemEditAsync);
            columnsBuilder.CloseComponent();
        }));
        // The reference is assigned only when the render batch is applied, so _grid is still null
        // during the first BuildRenderTree. OnAfterRender hands it to the view model afterwards.
        builder.AddComponentReferenceCapture(81,
            component => _grid = (NorroLin<GrainSaleItemViewModel>)component);
        builder.CloseComponent();
        builder.CloseElement();

        // Export
        builder.OpenElement(82, "div");
        builder.AddAttribute(83, "class", "grain-sale-list-footer");
        builder.OpenComponent<TelerikSplitButton>(84);
        // Clicking the main part of the split button runs the same Excel export as the first menu
        // item.
        builder.AddAttribute(85, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, TriggerExcelExport));
        builder.AddAttribute(86, "Rounded", "full");
        builder.AddAttribute(87, "Class", "primary-transparent");
        builder.AddAttribute(88, "SplitButtonContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.AddContent(0, "Export");
        }));
        builder.AddAttribute(89, "SplitButtonItems", (RenderFragment)(itemsBuilder =>
        {
            itemsBuilder.OpenComponent<SplitButtonItem>(0);
            itemsBuilder.AddAttribute(1, "Icon", "file-excel");
            itemsBuilder.AddAttribute(2, "OnClick",
                EventCallback.Factory.Create<MouseEventArgs>(this, TriggerExcelExport));
            itemsBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(textBuilder =>
            {
                textBuilder.AddContent(0, "Export to Excel");
            }));
            itemsBuilder.CloseComponent();

            itemsBuilder.OpenComponent<SplitButtonItem>(4);
            itemsBuilder.AddAttribute(5, "Icon", "file-csv");
            itemsBuilder.AddAttribute(6, "OnClick",
                EventCallback.Factory.Create<MouseEventArgs>(this, TriggerCsvExport));
            itemsBuilder.AddAttribute(7, "ChildContent", (RenderFragment)(textBuilder =>
            {
                textBuilder.AddContent(0, "Export to CSV");
            }));
            itemsBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();

        // Modals
        builder.OpenComponent<AddAdjustProjectedYieldModal>(90);
        builder.AddAttribute(91, "Updated", EventCallback.Factory.Create<bool>(this, ViewModel.Refresh));
        builder.AddComponentReferenceCapture(92,
            component => ViewModel.AddAdjustProjectedYieldModal = (AddAdjustProjectedYieldModal)component);
        builder.CloseComponent();

        builder.OpenComponent<AdjustActualInventoryModal>(93);
        builder.AddAttribute(94, "InventoryUpdated", EventCallback.Factory.Create<bool>(this, ViewModel.Refresh));
        builder.AddComponentReferenceCapture(95,
            component => ViewModel.AdjustActualInventoryModal = (AdjustActualInventoryModal)component);
        builder.CloseComponent();
    }
}
