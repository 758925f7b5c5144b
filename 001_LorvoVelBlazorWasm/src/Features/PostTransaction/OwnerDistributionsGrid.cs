/*
 * Renders a Telerik grid of owner distribution rows with single selection and in-cell editing.
 * Each committed edit is handed to the parent through OnItemEditAsync. Rows come from SourceItems,
 * columns from the inherited Columns fragment, and the rendered grid instance is stored in the
 * inherited Grid member. When the inherited Enabled flag is false, a disabled style class is
 * applied to the grid.
 */
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.PostTransaction
{
    /// <summary>
    /// Owner Distributions Grid
    /// </summary>
    public class OwnerDistributionsGrid : BaseGridComponent<OwnerDistributionViewModel>
    {
        #region Private Functions

        /// <summary>
        /// The grid reports the edited row as an object in args.Item, so it is cast back before
        /// being forwarded. If OnItemEditAsync is not supplied, invoking it throws.
        /// </summary>
        private async Task UpdateItemAsync(GridCommandEventArgs args)
        {
            await OnItemEditAsync((OwnerDistributionViewModel)args.Item);
        }

        #endregion

        #region Rendering

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikGrid<OwnerDistributionViewModel>>(0);
            builder.AddAttribute(1, "Height", "100%");
            builder.AddAttribute(2, "Width", "100%");
            builder.AddAttribute(3, "FilterMode", GridFilterMode.FilterMenu);
            builder.AddAttribute(4, "FilterRowDebounceDelay", 200);
            builder.AddAttribute(5, "EditMode", GridEditMode.Incell);
            builder.AddAttribute(6, "Sortable", true);
            builder.AddAttribute(7, "Pageable", false);
            builder.AddAttribute(8, "SelectionMode", GridSelectionMode.Single);
            builder.AddAttribute(9, "ScrollMode", GridScrollMode.Scrollable);
            builder.AddAttribute(10, "Data", SourceItems);
            // Creating the callback with this as receiver makes Blazor re-render this component
            // after the handler finishes.
            builder.AddAttribute(11, "OnUpdate", EventCallback.Factory.Create<GridCommandEventArgs>(this, UpdateItemAsync));
            builder.AddAttribute(12, "Resizable", false);
            // An enabled grid gets an empty class, and a disabled one gets the disabled style
            // class.
            builder.AddAttribute(13, "Class", Enabled ? "" : "k-state-disabled");
            builder.AddAttribute(14, "GridSettings", (RenderFragment)(settingsBuilder =>
            {
                settingsBuilder.OpenComponent<GridPagerSettings>(15);
                settingsBuilder.AddAttribute(16, "InputType", PagerInputType.Buttons);
                settingsBuilder.AddAttribute(17, "ButtonCount", 5);
                settingsBuilder.AddAttribute(18, "Adaptive", true);
                settingsBuilder.CloseComponent();
            }));
            // The inherited Columns fragment becomes the grid's column definitions, so the columns
            // shown depend on that fragment.
            builder.AddAttribute(19, "GridColumns", (RenderFragment)(columnsBuilder => columnsBuilder.AddContent(20, Columns)));
            // The reference is captured after rendering, so Grid stays null until the first render
            // has completed.
            builder.AddComponentReferenceCapture(21, reference => Grid = (TelerikGrid<OwnerDistributionViewModel>)reference);
            builder.CloseComponent();
        }

        #endregion

        #region Parameters

        /// <summary>
        /// On Item Edit
        /// </summary>
        [Parameter] public Func<OwnerDistributionViewModel, Task> OnItemEditAsync { get; set; }

        /// <summary>
        /// List of Source Items
        /// </summary>
        [Parameter] public List<OwnerDistributionViewModel> SourceItems { get; set; }

        #endregion
    }
}
