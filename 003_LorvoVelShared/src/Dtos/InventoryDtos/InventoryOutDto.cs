/*
 * Reports inventory at one location, given both as a name and an id: beginning, settled, current,
 * committed and unpriced quantities.
 */
namespace LorvoVel.Shared.Dtos.InventoryDtos;

public class InventoryOutDto
{
    public int Id { get; set; }
    public string Location { get; set; }
    public int LocationId { get; set; }
    public decimal BeginningInventory { get; set; }
    public decimal Settled { get; set; }
    public decimal CurrentInventory { get; set; }
    public decimal Committed { get; set; }
    public decimal Unpriced { get; set; }
}
