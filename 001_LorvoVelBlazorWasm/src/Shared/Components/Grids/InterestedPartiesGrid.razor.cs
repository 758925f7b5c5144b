/*
 * Renders the interested-parties grid: a hover tooltip for notes, then either a server-paged
 * Telerik grid or the caller's empty-state template. The grid holds no data of its own. Every
 * page, sort or filter change goes through the OnRead callback to OnReadItems, and the page-size
 * choice is kept in PageSize through PageSizeChanged. The class is not partial, so Grid, HasItems,
 * HasActiveFilters, ClearAllFilters and the read handlers come from BaseGridComponent.
 */
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.InterestedParties;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Queries;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Linq.Expressions;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Shared.Components.Grids
{
    public class InterestedPartiesGrid : BaseGridComponent<InterestedPartyGridItemViewModel>
    {
        [Inject]
        private InterestedPartyService InterestedPartyService { get; set; }

        [Inject]
        private LookupService LookupService { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The tooltip is emitted before the choice between grid and empty state, so it exists
            // in both cases. It attaches on hover to elements matching the #interested-party-notes
            // selector and opens below them.
            builder.OpenComponent<TelerikTooltip>(0);
            builder.AddAttribute(1, "TargetSelector", "#interested-party-notes");
            builder.AddAttribute(2, "Position", TooltipPosition.Bottom);
            builder.AddAttribute(3, "ShowOn", TooltipShowEvent.Hover);
            builder.CloseComponent();

            // The grid is shown when rows exist or when no empty-state template was given. For
            // example, HasItems false with a template set falls through to the template, while
            // HasItems false without one still renders the grid with no rows.
            if (HasItems || !HasEmptyStateTemplate)
            {
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "interested-parties-grid");

                // The Clear Filters link appears only while the last read reported column filters.
                if (HasActiveFilters)
                {
                    builder.OpenElement(6, "div");
                    builder.AddAttribute(7, "class", "interested-parties-grid-clear");
                    builder.OpenElement(8, "a");
                    builder.AddAttribute(9, "class", "general-link");
                    // The empty href keeps the anchor styled as a link, and the prevented default
                    // stops the browser from following it, so only ClearAllFilters runs.
                    builder.AddAttribute(10, "href", "");
                    builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearAllFilters));
                    builder.AddEventPreventDefaultAttribute(12, "onclick", true);
                    builder.AddContent(13, "Clear Filters");
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.OpenComponent<TelerikGrid<InterestedPartyGridItemViewModel>>(14);
                builder.AddAttribute(15, "Height", "100%");
                builder.AddAttribute(16, "Width", "100%");
                builder.AddAttribute(17, "FilterMode", FilterMode);
                // Filter-row typing is debounced by 200 ms so each keystroke does not start its
                // own server read.
                builder.AddAttribute(18, "FilterRowDebounceDelay", 200);
                builder.AddAttribute(19, "Sortable", Sortable);
                builder.AddAttribute(20, "Pageable", Pageable);
                builder.AddAttribute(21, "SelectionMode", GridSelectionMode.Single);
                builder.AddAttribute(22, "ScrollMode", GridScrollMode.Scrollable);
                builder.AddAttribute(23, "OnRead", EventCallback.Factory.Create<GridReadEventArgs>(this, OnReadItems));
                builder.AddAttribute(24, "PageSize", PageSize);
                // Two-way binding of PageSize keeps the user's pager choice across re-renders
                // instead of reverting to the parameter value.
                builder.AddAttribute(25, "PageSizeChanged", EventCallback.Factory.Create<int>(this, OnPageSizeChanged));
                builder.AddAttribute(26, "Resizable", true);
                builder.AddAttribute(27, "GridSettings", (RenderFragment)(settingsBuilder =>
                {
                    settingsBuilder.OpenComponent<GridPagerSettings>(28);
                    settingsBuilder.AddAttribute(29, "InputType", PagerInputType.Buttons);
                    settingsBuilder.AddAttribute(30, "PageSizes", PageSizes);
                    settingsBuilder.AddAttribute(31, "ButtonCount", 5);
                    settingsBuilder.AddAttribute(32, "Adaptive", true);
                    settingsBuilder.CloseComponent();
                }));
                builder.AddAttribute(33, "GridColumns", (RenderFragment)(columnsBuilder =>
                {
                    columnsBuilder.AddContent(34, Columns);
                }));
                // Grid is assigned only while this branch renders. Code using it must allow for
                // the empty-state branch, where it may be null or refer to a grid no longer shown.
                builder.AddComponentReferenceCapture(35, value => Grid = (TelerikGrid<InterestedPartyGridItemViewModel>)value);
                builder.CloseComponent();

                builder.CloseElement();
                return;
            }

            // Reaching here means the first test failed, which implies a template exists, so this
            // check always passes.
            if (HasEmptyStateTemplate)
            {
                builder.AddContent(36, EmptyGridTemplate);
            }
        }
    }
}
