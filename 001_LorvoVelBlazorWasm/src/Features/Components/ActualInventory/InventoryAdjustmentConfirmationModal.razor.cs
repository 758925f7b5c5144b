/*
 * Shows a confirmation dialog that lists proposed inventory adjustments in a grid, with the render
 * tree built by hand instead of from markup. A caller passes the rows and an async confirm
 * callback to Show, which stores both, makes the dialog visible and asks for a re-render. The grid
 * pulls its rows through ReadItems, which returns the whole stored list with no paging or
 * filtering. Cancel only hides the dialog, while Adjust hides it and then awaits the stored
 * callback, so Show has to run before Adjust can do anything useful.
 */
using LorvoVel.BlazorWasm.Features.Components.ActualInventory.ViewModels;
using LorvoVel.BlazorWasm.Features.Components.Grids;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Components.ActualInventory;

public class InventoryAdjustmentConfirmationModal : ComponentBase
{
    public IList<InventoryAdjustmentViewModel> InventoryAdjustmentList = new List<InventoryAdjustmentViewModel>();
    
    private string Title { get; set; }
    private string Text { get; set; }
    private bool Visible { get; set; }
    private Func<Task> OnConfirm { get; set; }

    /// <summary>
    /// Show is called from outside this component's own event handlers, so it calls StateHasChanged
    /// itself to re-render with the new list and visibility.
    /// </summary>
    public void Show(IList<InventoryAdjustmentViewModel> inventoryList, Func<Task> onConfirm)
    {
        this.InventoryAdjustmentList = inventoryList;
        Visible = true;
        this.OnConfirm = onConfirm;
        StateHasChanged();
    }

    /// <summary>
    /// Total is set to the list's Count, so the grid treats the whole list as one page; three rows
    /// give Total 3.
    /// </summary>
    public async Task ReadItems(GridReadEventArgs args)
    {
        args.Data = InventoryAdjustmentList;
        args.Total = InventoryAdjustmentList.Count;
    }
    
    /// <summary>
    /// This field is null until the dialog content first renders and the capture below assigns it.
    /// </summary>
    public NorroLin<InventoryAdjustmentViewModel>? InventoryAdjustmentListGrid;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikDialog>(0);
        builder.AddAttribute(1, "Width", "980px");
        builder.AddAttribute(2, "Height", "calc(100% - 200px)");
        builder.AddAttribute(3, "Visible", Visible);
        builder.AddAttribute(4, "Title", "Summary of Changes");
        builder.AddAttribute(5, "ButtonsLayout", DialogButtonsLayout.End);
        // The dialog takes content and buttons as method-group fragments, so they read the
        // component's current fields each time the dialog renders.
        builder.AddAttribute(6, "DialogContent", (RenderFragment)BuildDialogContent);
        builder.AddAttribute(7, "DialogButtons", (RenderFragment)BuildDialogButtons);
        builder.CloseComponent();
    }

    private void BuildDialogContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "confirm-dialog-content");
        builder.OpenComponent<NorroLin<InventoryAdjustmentViewModel>>(2);
        builder.AddAttribute(3, "Height", "calc(100vh - 350px)");
        builder.AddAttribute(4, "Pageable", false);
        builder.AddAttribute(5, "FilterMode", GridFilterMode.None);
        builder.AddAttribute(6, "OnReadItems", new Func<GridReadEventArgs, Task>(ReadItems));
        builder.AddAttribute(7, "Columns", (RenderFragment)BuildColumns);
        builder.AddComponentReferenceCapture(8, value => InventoryAdjustmentListGrid = (NorroLin<InventoryAdjustmentViewModel>)value);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private static void BuildColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GridColumn>(0);
        builder.AddAttribute(1, "Field", "Location");
        builder.AddAttribute(2, "Title", "Inventory Location");
        // The template receives each row as object, so it casts the row back to the view model
        // before reading Location.
        builder.AddAttribute(3, "Template", (RenderFragment<object>)(context => cell =>
        {
            var item = context as InventoryAdjustmentViewModel;
            cell.OpenElement(0, "span");
            cell.AddContent(1, item.Location);
            cell.CloseElement();
        }));
        builder.CloseComponent();

        // Sequence numbers 4 to 6 follow the first column's 0 to 3, and each call opens its own
        // region, so the inner sequence numbers never clash.
        AddAmountColumn(builder, 4, "PreviousInventory", "Beginning Inventory", item => item.PreviousInventory);
        AddAmountColumn(builder, 5, "Adjustment", "Adjustment", item => item.Adjustment);
        AddAmountColumn(builder, 6, "AdjustedInventory", "Adjusted Inventory", item => item.AdjustedInventory);
    }

    private static void AddAmountColumn(RenderTreeBuilder builder, int sequence, string field, string header, Func<InventoryAdjustmentViewModel, object> value)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<GridColumn>(0);
        builder.AddAttribute(1, "Field", field);
        builder.AddAttribute(2, "HeaderTemplate", (RenderFragment)(headerBuilder => headerBuilder.AddContent(0, header)));
        builder.AddAttribute(3, "Template", (RenderFragment<object>)(context => cell =>
        {
            var item = context as InventoryAdjustmentViewModel;
            cell.OpenElement(0, "span");
            // The format gives thousands grouping and four decimals, so 1234.5 shows as
            // "1,234.5000" and -0.25 as "-0.2500", with separators taken from the current culture.
            cell.AddContent(1, string.Format("{0:#,##0.0000}", value(item)));
            cell.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private void BuildDialogButtons(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "confirm-dialog-footer");
        builder.OpenComponent<NavLink>(2);
        // The callback is bound to this component, so after Visible is cleared the component
        // re-renders and the dialog closes.
        builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Visible = false));
        builder.AddAttribute(4, "class", "btn btn-link primary-link");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Cancel")));
        builder.CloseComponent();
        builder.OpenComponent<TelerikButton>(6);
        builder.AddAttribute(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
        {
            // The dialog is hidden before the callback is awaited, so it closes while the
            // adjustment work is still running.
            Visible = false;
            await OnConfirm.Invoke();
        }));
        builder.AddAttribute(8, "ThemeColor", "primary");
        builder.AddAttribute(9, "class", "k-rounded-full primary-button");
        builder.AddAttribute(10, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Adjust")));
        builder.CloseComponent();
        builder.CloseElement();
    }
}
