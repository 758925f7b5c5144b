/*
 * Creation variant of a department balancing record.
 */
namespace LorvoVel.Shared.Dtos.DepartmentBalancing;

public class DepartmentBalancingCreateDto
{
}
