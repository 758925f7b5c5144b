/*
 * Base for department-scoped entities. The department id is nullable, so it can be unset, and
 * SetDepartmentId can reassign or clear it.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.Org;

public class DepartmentEntityBase : DomainEtlEntityBase, IDepartmentEntity
{
  protected DepartmentEntityBase()
  {
  }

  public DepartmentEntityBase(int departmentId) => this.DepartmentId = departmentId;

  public int? DepartmentId { get; protected set; }

  public void SetDepartmentId(int? departmentId) => this.DepartmentId = departmentId;
  public Department Department { get; protected set; }
}
