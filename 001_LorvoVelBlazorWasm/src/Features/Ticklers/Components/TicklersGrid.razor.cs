/*
 * Renders a wrapper holding an optional clear-filters link and a Telerik grid of tickler items,
 * built by hand as a render tree. Data reads, page-size changes and filter clearing go to handlers
 * from the base grid component. The grid instance is stored in the base class's Grid property once
 * rendered. Pager settings and columns reach the grid as render fragments built by the two private
 * methods.
 */
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Features.Ticklers.ViewModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Ticklers.Components;

public class TicklersGrid : BaseGridComponent<TicklerItemViewModel>
{
    /// <summary>
    /// Added as a bare attribute to each element this component emits, so that scoped CSS selectors
    /// carrying the same attribute match them.
    /// </summary>
    private const string CssScope = "b-48ov2z8z9h";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "farms-grid");
        builder.AddAttribute(2, CssScope);

        // The link is emitted only while filters are active; its sequence numbers 3–12 are skipped
        // otherwise, which the diffing tolerates because each number stays tied to one source
        // position.
        if (HasActiveFilters)
        {
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "farms-grid-clear");
            builder.AddAttribute(5, CssScope);

            builder.OpenElement(6, "a");
            builder.AddAttribute(7, "class", "general-link");
            builder.AddAttribute(8, "href", "");
            builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearAllFilters));
            // Stops the browser from following the empty href, so clicking only runs
            // ClearAllFilters and does not navigate.
            builder.AddEventPreventDefaultAttribute(10, "onclick", true);
            builder.AddAttribute(11, CssScope);
            builder.AddContent(12, "Clear Filters");
            builder.CloseElement();

            builder.CloseElement();
        }

        builder.OpenComponent<TelerikGrid<TicklerItemViewModel>>(13);
        builder.AddAttribute(14, "Height", "100%");
        builder.AddAttribute(15, "Width", "100%");
        builder.AddAttribute(16, "FilterMode", GridFilterMode.FilterMenu);
        builder.AddAttribute(17, "FilterRowDebounceDelay", 200);
        builder.AddAttribute(18, "Sortable", Sortable);
        builder.AddAttribute(19, "Pageable", Pageable);
        builder.AddAttribute(20, "SelectionMode", GridSelectionMode.Single);
        builder.AddAttribute(21, "ScrollMode", GridScrollMode.Scrollable);
        builder.AddAttribute(22, "OnRead", EventCallback.Factory.Create<GridReadEventArgs>(this, OnReadItems));
        builder.AddAttribute(23, "PageSize", PageSize);
        builder.AddAttribute(24, "PageSizeChanged", EventCallback.Factory.Create<int>(this, OnPageSizeChanged));
        builder.AddAttribute(25, "Resizable", true);
        // Passed as method groups cast to RenderFragment, so the grid invokes them with its own
        // builder, continuing the sequence numbering at 27 and 33.
        builder.AddAttribute(26, "GridSettings", (RenderFragment)BuildGridSettings);
        builder.AddAttribute(32, "GridColumns", (RenderFragment)BuildGridColumns);
        // Reassigns Grid each time the grid instance is captured, giving the base class a live
        // reference.
        builder.AddComponentReferenceCapture(34, component => Grid = (TelerikGrid<TicklerItemViewModel>)component);
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void BuildGridSettings(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GridPagerSettings>(27);
        builder.AddAttribute(28, "InputType", PagerInputType.Buttons);
        builder.AddAttribute(29, "PageSizes", PageSizes);
        builder.AddAttribute(30, "ButtonCount", 5);
        builder.AddAttribute(31, "Adaptive", true);
        builder.CloseComponent();
    }

    private void BuildGridColumns(RenderTreeBuilder builder)
    {
        builder.AddContent(33, Columns);
    }
}
