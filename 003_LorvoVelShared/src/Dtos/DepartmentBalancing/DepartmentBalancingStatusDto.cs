/*
 * Whether a department's day is balanced.
 */
namespace LorvoVel.Shared.Dtos.DepartmentBalancing;

public class DepartmentBalancingStatusDto
{
    public int DepartmentId { get; set; }
    public bool IsSubmitted { get; set; }
}
