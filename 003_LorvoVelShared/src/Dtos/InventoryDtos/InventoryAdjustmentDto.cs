/*
 * Carries one decimal adjustment to an asset's inventory in a department, with an optional
 * description.
 */
namespace LorvoVel.Shared.Dtos.InventoryDtos;

public class InventoryAdjustmentDto
{
    public int DepartmentId { get; set; }
    public int AssetId { get; set; }
    public decimal Adjustment { get; set; }
    public string? Description { get; set; }
}
