/*
 * Update variant of a department balancing record.
 */
namespace LorvoVel.Shared.Dtos.DepartmentBalancing;

public class DepartmentBalancingUpdateDto
{
    public int Id { get; set; }
}
