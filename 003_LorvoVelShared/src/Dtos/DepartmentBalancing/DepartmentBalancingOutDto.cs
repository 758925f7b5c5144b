/*
 * Output variant of a department balancing record.
 */
namespace LorvoVel.Shared.Dtos.DepartmentBalancing;

public class DepartmentBalancingOutDto
{
    public int Id { get; set; }
}
