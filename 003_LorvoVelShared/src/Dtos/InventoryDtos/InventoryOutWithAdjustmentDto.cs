/*
 * Reports the same per-location quantities as the plain inventory output, without the location id,
 * plus an optional adjustment and its description.
 */
namespace LorvoVel.Shared.Dtos.InventoryDtos;

public class InventoryOutWithAdjustmentDto
{
    public int Id { get; set; }
    public string Location { get; set; }
    public decimal BeginningInventory { get; set; }
    public decimal Settled { get; set; }
    public decimal CurrentInventory { get; set; }
    public decimal Committed { get; set; }
    public decimal Unpriced { get; set; }

    /// <summary>
    /// Nullable, so a missing adjustment stays distinct from one of zero.
    /// </summary>
    public decimal? Adjustment { get; set; }

    public string? Description { get; set; }
}
