/*
 * Crop income budget figures of a farm for one security.
 */
namespace LorvoVel.Shared.Dtos.Budgeting;

public class CropIncomeInfoOutDto
{
}
