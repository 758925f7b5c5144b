/*
 * Crop income budget figures of a farm for one security.
 */
namespace LorvoVel.Shared.Dtos.Budgeting;

public class CropIncomeInfoOutDto
{
    public int SecurityId { get; set; }
    public string SecurityName { get; set; }
    public decimal OwnerShare { get; set; }
    public decimal OwnerPrice { get; set; }
}
