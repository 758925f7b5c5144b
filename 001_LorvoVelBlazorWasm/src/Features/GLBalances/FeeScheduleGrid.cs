/*
 * Wraps a Telerik grid of fee schedule items. Reads go to the OnReadItems handler inherited from
 * the base grid, and popup edits are passed to OnItemEditAsync. The rendered grid instance is
 * stored in the inherited Grid property. The grid filters through a filter row, can be sorted,
 * allows a single selected row, and scrolls instead of paging.
 */
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Features.GLBalances.ViewModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.Blazor.Components.Common.Grid;

namespace LorvoVel.BlazorWasm.Features.GLBalances;

public class FeeScheduleGrid : BaseGridComponent<FeeScheduleGridItemViewModel>
{
    /// <summary>
    /// Defaults to a no-op so UpdateItem can await it even when the parent passes no handler.
    /// </summary>
    [Parameter]
    public Func<FeeScheduleGridItemViewModel, Task> OnItemEditAsync { get; set; } = feeScheduleItem => Task.CompletedTask;
    
    private async Task UpdateItem(GridCommandEventArgs args)
    {
        // The grid's popup update hands over the edited row as object, so it is cast back to the
        // item view model type.
        await OnItemEditAsync((FeeScheduleGridItemViewModel)args.Item);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikGrid<FeeScheduleGridItemViewModel>>(0);
        builder.AddAttribute(1, "Height", "100%");
        builder.AddAttribute(2, "Width", "100%");
        builder.AddAttribute(3, "FilterMode", GridFilterMode.FilterRow);
        // The filter row waits 200 ms after the last keystroke before it triggers a new read.
        builder.AddAttribute(4, "FilterRowDebounceDelay", 200);
        builder.AddAttribute(5, "EditMode", GridEditMode.Popup);
        builder.AddAttribute(6, "Sortable", true);
        builder.AddAttribute(7, "Pageable", false);
        builder.AddAttribute(8, "SelectionMode", GridSelectionMode.Single);
        builder.AddAttribute(9, "ScrollMode", GridScrollMode.Scrollable);
        builder.AddAttribute(10, "OnRead", EventCallback.Factory.Create<GridReadEventArgs>(this, OnReadItems));
        builder.AddAttribute(11, "OnUpdate", EventCallback.Factory.Create<GridCommandEventArgs>(this, UpdateItem));
        builder.AddAttribute(12, "Resizable", false);
        // Sequence numbers 14–18 are used inside BuildPagerSettings, which is why the next
        // attribute continues at 19.
        builder.AddAttribute(13, "GridSettings", (RenderFragment)BuildPagerSettings);
        builder.AddAttribute(19, "GridColumns", (RenderFragment)(columns => columns.AddContent(20, Columns)));
        // Stores the rendered grid so base-class members can call it.
        builder.AddComponentReferenceCapture(21, grid => Grid = (TelerikGrid<FeeScheduleGridItemViewModel>)grid);
        builder.CloseComponent();
    }

    private void BuildPagerSettings(RenderTreeBuilder settings)
    {
        settings.OpenComponent<GridPagerSettings>(14);
        settings.AddAttribute(15, "InputType", PagerInputType.Buttons);
        settings.AddAttribute(16, "PageSizes", PageSizes);
        settings.AddAttribute(17, "ButtonCount", 5);
        settings.AddAttribute(18, "Adaptive", true);
        settings.CloseComponent();
    }
}
