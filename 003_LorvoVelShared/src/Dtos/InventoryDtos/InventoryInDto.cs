/*
 * Carries a bushel amount for one farm, security and location within a department, with an
 * optional note.
 */
namespace LorvoVel.Shared.Dtos.InventoryDtos;

public class InventoryInDto
{
    public int DepartmentId { get; set; }
    public int FarmId { get; set; }
    public int SecurityId { get; set; }
    public int LocationId { get; set; }
    public decimal Bushels { get; set; }
    public string? Note { get; set; }
}
