/*
 * Renders a farm-operator grid with fixed layout: a hover tooltip for elements matching
 * #operators-notes, an optional Clear Filters link, and a TelerikGrid wired to the base class's
 * data, paging and filter members. Rows arrive only through the parent's OnReadItems handler, and
 * the page size round-trips through PageSize and OnPageSizeChanged. Height and selection mode are
 * fixed here, and no toolbar, export or selection binding is passed.
 */
using Microsoft.AspNetCore.Components;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.FarmOperators;

namespace LorvoVel.BlazorWasm.Features.Components.Grids
{
    public class FarmOperatorsGrid : BaseGridComponent<FarmOperatorItemViewModel>
    {
        /// <summary>
        /// Each sequence number is constant for its position in the tree so Blazor's diff can match
        /// nodes between renders. Reusing or reordering them would make the diff treat matching
        /// nodes as different.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // The tooltip sits outside the grid and finds its targets by CSS selector, so an
            // element with id operators-notes anywhere in the rows shows it on hover, positioned
            // to the left.
            __builder.OpenComponent<TelerikTooltip>(0);
            __builder.AddAttribute(1, "TargetSelector", "#operators-notes");
            __builder.AddAttribute(2, "Position", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<TooltipPosition>(TooltipPosition.Left));
            __builder.AddAttribute(3, "ShowOn", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<TooltipShowEvent>(TooltipShowEvent.Hover));
            __builder.CloseComponent();
            __builder.AddMarkupContent(4, "\n\n");
            __builder.OpenElement(5, "div");
            __builder.AddAttribute(6, "class", "farms-grid");
            // The link appears only while the parent reports active filters. The parent must pass
            // a new HasActiveFilters value after clearing for the link to go away.
            if (HasActiveFilters)
            {
                __builder.OpenElement(7, "div");
                __builder.AddAttribute(8, "class", "farms-grid-clear");
                __builder.OpenElement(9, "a");
                __builder.AddAttribute(10, "class", "general-link");
                // The empty href keeps the anchor styled as a link. The prevent-default
                // registration below stops the click from navigating, so only ClearAllFilters
                // runs.
                __builder.AddAttribute(11, "href", "");
                __builder.AddAttribute(12, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ClearAllFilters));
                Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventPreventDefaultAttribute(__builder, 13, "onclick", true);
                __builder.AddContent(14, "Clear Filters");
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.OpenComponent<Telerik.Blazor.Components.TelerikGrid<LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.FarmOperators.FarmOperatorItemViewModel>>(15);
            __builder.AddAttribute(16, "Height", "100%");
            __builder.AddAttribute(17, "Width", "100%");
            __builder.AddAttribute(18, "FilterMode", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Telerik.Blazor.GridFilterMode>(FilterMode));
            // Filter-row input is applied 200 ms after typing stops, rather than on each
            // keystroke.
            __builder.AddAttribute(19, "FilterRowDebounceDelay", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(200));
            __builder.AddAttribute(20, "Sortable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(Sortable));
            __builder.AddAttribute(21, "Pageable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(Pageable));
            // Selection is fixed at single here, and no SelectedItems binding is passed, so the
            // selection stays inside the grid.
            __builder.AddAttribute(22, "SelectionMode", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Telerik.Blazor.GridSelectionMode>(Telerik.Blazor.GridSelectionMode.Single));
            __builder.AddAttribute(23, "ScrollMode", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Telerik.Blazor.GridScrollMode>(Telerik.Blazor.GridScrollMode.Scrollable));
            // Because the EventCallback is created with this component as receiver, this component
            // re-renders after each OnReadItems call completes.
            __builder.AddAttribute(24, "OnRead", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Telerik.Blazor.Components.GridReadEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Telerik.Blazor.Components.GridReadEventArgs>(this, OnReadItems)));
            // PageSize and PageSizeChanged together form a two-way binding with the base class's
            // stored page size.
            __builder.AddAttribute(25, "PageSize", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(PageSize));
            __builder.AddAttribute(26, "PageSizeChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<int>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Int32>(this, OnPageSizeChanged)));
            __builder.AddAttribute(27, "Resizable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
            // The pager shows page-number buttons, five at a time, and offers the sizes from the
            // PageSizes parameter.
            __builder.AddAttribute(28, "GridSettings", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<Telerik.Blazor.Components.GridPagerSettings>(29);
                __builder2.AddAttribute(30, "InputType", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Telerik.Blazor.PagerInputType>(Telerik.Blazor.PagerInputType.Buttons));
                __builder2.AddAttribute(31, "PageSizes", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<System.Nullable<System.Int32>>>(PageSizes));
                __builder2.AddAttribute(32, "ButtonCount", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(5));
                __builder2.AddAttribute(33, "Adaptive", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                __builder2.CloseComponent();
            }
            ));
            __builder.AddAttribute(34, "GridColumns", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                // All column definitions come from the parent's Columns fragment.
                __builder2.AddContent(35, Columns);
            }
            ));
            // Assigns the base class's Grid once the grid instance exists. The base class's
            // rebind, paging and filter helpers depend on that assignment.
            __builder.AddComponentReferenceCapture(36, (__value) => {
                Grid = (Telerik.Blazor.Components.TelerikGrid<FarmOperatorItemViewModel>)__value;
            }
            );
            __builder.CloseComponent();
            __builder.CloseElement();
        }
    }
}
