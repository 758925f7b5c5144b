/*
 * A department's balancing of one day.
 */
namespace LorvoVel.Shared.Dtos.DepartmentBalancing;

public class DepartmentBalancingDto
{
    public int Id { get; set; }
}
