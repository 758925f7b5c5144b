/*
 * Bundles the department, account, farm, officer and security ids needed to add inventory, all
 * filled through the single constructor.
 */
namespace LorvoVel.Shared.Dtos.InventoryDtos;

public class InventoryAddDto
{
    /// <summary>
    /// Account comes before farm here but after it among the properties, so callers passing
    /// arguments by position must follow this signature.
    /// </summary>
    public InventoryAddDto(int departmentId, int accountId, int farmId, int officerId, int securityId)
    {
        DepartmentId = departmentId;
        AccountId = accountId;
        FarmId = farmId;
        OfficerId = officerId;
        SecurityId = securityId;
    }

    public int DepartmentId { get; set; }
    public int FarmId { get; set; }
    public int AccountId { get; set; }
    public int OfficerId { get; set; }
    public int SecurityId { get; set; }
}
