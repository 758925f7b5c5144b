/*
 * Domain event carrying a department balancing record on submission; the type is fully qualified
 * to avoid the same-named namespace.
 */
namespace LorvoVel.Domain.Events.DepartmentBalancing;

public class DepartmentBalancingSubmittedEvent : IDomainEvent
{
    public DepartmentBalancingSubmittedEvent(Entities.DepartmentBalancing.DepartmentBalancing departmentBalancing) => DepartmentBalancing = departmentBalancing;
    
    public Entities.DepartmentBalancing.DepartmentBalancing DepartmentBalancing { get; }
}
