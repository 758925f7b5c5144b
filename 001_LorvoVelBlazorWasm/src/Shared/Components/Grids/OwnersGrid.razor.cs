/*
 * Renders the owners grid with server-side paging, sorting and filtering through OwnerService, or
 * an empty-state template when no owners exist. On initialization and on every RebindAsync,
 * UpdateHasItems probes the service for a single owner under AdditionalFilters only, and HasItems
 * then decides between grid and template. Once the grid is shown, each read goes through
 * ReadItems, which also records whether column filters are active so the Clear Filters link can be
 * drawn. PageSize, Grid and the flags come from BaseGridComponent.
 */
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.BlazorWasm.ViewModels.Shared.Grids;
using LorvoVel.Shared.Queries;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Linq.Expressions;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;

namespace LorvoVel.BlazorWasm.Shared.Components.Grids
{
    public class OwnersGrid : BaseGridComponent<OwnerGridItemViewModel>
    {
        [Inject]
        private OwnerService OwnerService { get; set; }

        /// <summary>
        /// HasItems is refreshed first so the next render chooses grid or empty state correctly.
        /// The grid is reread only when items exist, because when the template is shown Grid does
        /// not refer to a rendered grid.
        /// </summary>
        public override async Task RebindAsync()
        {
            await UpdateHasItems();

            if (HasItems)
            {
                Grid.Rebind();
            }
        }

        protected override async Task OnInitializedAsync()
        {
            // Blazor has already rendered once, with the prior HasItems, by the time this await
            // returns. The redraw afterwards swaps in grid or template from the probed result.
            await UpdateHasItems();
            StateHasChanged();
        }

        private async Task ReadItems(GridReadEventArgs args)
        {
            // ToSearchRequest combines the grid's paging, sorting and column filters with the
            // caller's AdditionalFilters into one service query.
            var searchRequest = args.Request.ToSearchRequest(AdditionalFilters);
            var result = await OwnerService.SearchAsync(searchRequest);

            // Only the grid's own filters count as active, so AdditionalFilters never show the
            // Clear Filters link. A null filter list and an empty one both mean none.
            HasActiveFilters = args.Request.Filters != null && args.Request.Filters.Any();
            args.Data = result.Items.Select(d => new OwnerGridItemViewModel(d));
            // Total is the full match count, not the page size, so the pager can lay out its
            // buttons; for example, 47 matches at 10 per page gives 5 pages.
            args.Total = result.TotalItemCount;

            // Redraw so the Clear Filters link follows the new HasActiveFilters value.
            StateHasChanged();
        }

        private void OnPageSizeChanged(int newPageSize)
        {
            // Storing the choice keeps the new size when grid parameters are re-applied on the
            // next render.
            PageSize = newPageSize;
        }

        private async Task UpdateHasItems()
        {
            // A one-row first page with no sorts is the smallest query that can tell whether
            // anything exists.
            DataSourceRequest request = new DataSourceRequest()
            {
                PageSize = 1,
                Page = 1,
                Sorts = new List<SortDescriptor>()
            };

            // Only AdditionalFilters are applied here, not the user's column filters. A column
            // filter that matches nothing therefore leaves HasItems true and keeps the grid with
            // its Clear Filters link, rather than switching to the empty state.
            var searchRequest = request.ToSearchRequest(AdditionalFilters);
            var result = await OwnerService.SearchAsync(searchRequest);

            // A null result counts as no items.
            HasItems = result != null && result.Items.Any();

            StateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The grid renders when HasItems is true or no template is supplied. Only HasItems
            // false with a template present shows EmptyGridTemplate.
            if (HasItems || !HasEmptyStateTemplate)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "owners-grid");

                if (HasActiveFilters)
                {
                    builder.OpenElement(2, "div");
                    builder.AddAttribute(3, "class", "owners-grid-clear");
                    builder.OpenElement(4, "a");
                    builder.AddAttribute(5, "class", "general-link");
                    // The empty href plus the prevented default keeps the link from navigating,
                    // leaving ClearAllFilters to reset the filters.
                    builder.AddAttribute(6, "href", "");
                    builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearAllFilters));
                    builder.AddEventPreventDefaultAttribute(8, "onclick", true);
                    builder.AddContent(9, "Clear Filters");
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.OpenComponent<TelerikGrid<OwnerGridItemViewModel>>(10);
                builder.AddAttribute(11, "Height", "100%");
                builder.AddAttribute(12, "Width", "100%");
                builder.AddAttribute(13, "FilterMode", FilterMode);
                builder.AddAttribute(14, "FilterRowDebounceDelay", 200);
                builder.AddAttribute(15, "Sortable", Sortable);
                builder.AddAttribute(16, "Pageable", Pageable);
                builder.AddAttribute(17, "SelectionMode", GridSelectionMode.Single);
                builder.AddAttribute(18, "ScrollMode", GridScrollMode.Scrollable);
                // With OnRead set, every page, sort or filter change calls ReadItems, and the grid
                // stores no rows itself.
                builder.AddAttribute(19, "OnRead", EventCallback.Factory.Create<GridReadEventArgs>(this, ReadItems));
                builder.AddAttribute(20, "PageSize", PageSize);
                builder.AddAttribute(21, "PageSizeChanged", EventCallback.Factory.Create<int>(this, OnPageSizeChanged));
                builder.AddAttribute(22, "Resizable", true);
                builder.AddAttribute(23, "GridSettings", (RenderFragment)(settingsBuilder =>
                {
                    settingsBuilder.OpenComponent<GridPagerSettings>(24);
                    settingsBuilder.AddAttribute(25, "InputType", PagerInputType.Buttons);
                    settingsBuilder.AddAttribute(26, "PageSizes", PageSizes);
                    settingsBuilder.AddAttribute(27, "ButtonCount", 5);
                    settingsBuilder.AddAttribute(28, "Adaptive", true);
                    settingsBuilder.CloseComponent();
                }));
                builder.AddAttribute(29, "GridColumns", (RenderFragment)(columnsBuilder =>
                {
                    columnsBuilder.AddContent(30, Columns);
                }));
                // This captured reference is what RebindAsync calls Rebind on, and it is set only
                // while this branch renders.
                builder.AddComponentReferenceCapture(31, value => Grid = (TelerikGrid<OwnerGridItemViewModel>)value);
                builder.CloseComponent();

                builder.CloseElement();
                return;
            }

            if (HasEmptyStateTemplate)
            {
                builder.AddContent(32, EmptyGridTemplate);
            }
        }
    }
}
