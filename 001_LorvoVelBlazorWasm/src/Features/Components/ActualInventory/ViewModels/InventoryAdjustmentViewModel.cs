/*
 * Holds one preview row for the confirmation dialog: location, quantity before, the change and the
 * resulting quantity.
 */
namespace LorvoVel.BlazorWasm.Features.Components.ActualInventory.ViewModels;

public class InventoryAdjustmentViewModel
{
    public string Location { get; set; }

    public decimal PreviousInventory { get; set; }

    public decimal Adjustment { get; set; }

    public decimal AdjustedInventory { get; set; }
}
