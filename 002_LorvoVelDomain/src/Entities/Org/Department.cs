/*
 * Represents a named department with an address and an enabled flag. Name and address are set
 * through the constructor and changed only through Update. Its audit details merge the address's
 * own fields into the property map, because Address is not a primitive property.
 */
using System.Collections.Generic;
using LorvoVel.Domain.Entities.Base;
using LorvoVel.Shared.Extensions;
using LorvoVel.Shared.Utilities;

namespace LorvoVel.Domain.Entities.Org;

public class Department : DomainEntityBase, IAuditableEntity
{
  private Department()
  {
  }

  public Department(string name, Address address, bool enabled = true)
  {
    this.Name = name;
    this.Address = address;
    this.Enabled = enabled;
  }

  public string Name { get; private set; }
  public Address Address { get; private set; }
  public bool Enabled { get; set; } = true;

  /// <summary>
  /// If enabled is left out, the department is re-enabled, because the parameter defaults to true.
  /// </summary>
  public void Update(string name, Address address, bool enabled = true)
  {
    this.Name = name;
    this.Address = address;
    this.Enabled = enabled;
  }
  string IAuditableEntity.Name => $"Department";
  string IAuditableEntity.EntityName => Name;
  int? IAuditableEntity.AccountId => null;
  int? IAuditableEntity.FarmId => null;
  int? IAuditableEntity.DepartmentId => Id;
  int? IAuditableEntity.GLAccountId => null;

  IDictionary<string, object> IAuditableEntity.GetDetails()
  {
    var details = this.GetPrimitiveProperties();
    AuditLogHelper.JoinOwnedTypeDetails(details, nameof(Address), this.Address);
    return details;
  }

  public ICollection<string> AdditionalTrackedProperties { get; } = null;
}
