/*
 * Domain event carrying a department balancing record; the entity type is fully qualified because
 * this namespace has the same name.
 */
namespace LorvoVel.Domain.Events.DepartmentBalancing;

public class AllDepartmentsAreBalancedForTheDayEvent : IDomainEvent
{
    public AllDepartmentsAreBalancedForTheDayEvent(Entities.DepartmentBalancing.DepartmentBalancing departmentBalancing) => DepartmentBalancing = departmentBalancing;
    
    public Entities.DepartmentBalancing.DepartmentBalancing DepartmentBalancing { get; }
}
