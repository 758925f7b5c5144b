/*
 * Describes a security held by a department, linked to a type, a main ledger account and an
 * optional income ledger account, with price, crop year and maturity details. Audit entries report
 * its main ledger account, are labelled with its internal id and name, and leave account and farm
 * empty.
 */
using LorvoVel.Domain.Entities.Base;
using LorvoVel.Domain.Entities.GLAccounts;
using LorvoVel.Domain.Entities.Lookups;
using LorvoVel.Domain.Entities.Org;
using LorvoVel.Shared.Extensions;

namespace LorvoVel.Domain.Entities.Securities;

public class Security : DepartmentEntityBase, IHasInternalId, IAuditableEntity
{
  public int TypeId { get; set; }
  public SecurityType Type { get; set; }
  public string Name { get; set; }
  public int GLAccountId { get; set; }
  public GLAccount GLAccount { get; set; }
  public int? IncomeGLAccountId { get; set; }
  public GLAccount IncomeGLAccount { get; set; }
  public short? CropYear { get; set; }
  public decimal UnitPrice { get; set; }
  public DateTime? MaturityDate { get; set; }
  public string SecurityDescription { get; set; }
  public string UnitDescription { get; set; }
  public decimal MaxPrice { get; set; }
  public bool IsActive { get; set; }

  public void TagNameIfInactive()
  {
    // This changes the stored Name rather than returning a label. An active security is left as
    // is, while an inactive "Corn" becomes "[Inactive] Corn", which also changes the audit
    // EntityName.
    this.Name = this.IsActive ? this.Name : "[Inactive] " + this.Name;
  }

  string IAuditableEntity.Name => $"Security";
  string IAuditableEntity.EntityName => $"{InternalId} {Name}";
  int? IAuditableEntity.AccountId => null;
  int? IAuditableEntity.FarmId => null;
  int? IAuditableEntity.GLAccountId => GLAccountId;
  IDictionary<string, object> IAuditableEntity.GetDetails() => this.GetPrimitiveProperties();

  public ICollection<string> AdditionalTrackedProperties { get; } = null;
}
