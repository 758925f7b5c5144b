/*
 * Holds one taxable land parcel tied to an account, a farm and a state, with an optional county
 * party and township, section and range details. It builds an identifier from the ETL, internal or
 * database key, can copy itself shallowly, and exposes audit data through explicit interface
 * members so audit entries carry the account, the farm and the account's department.
 */
using System.Collections.Generic;
using LorvoVel.Domain.Entities.Accounts;
using LorvoVel.Domain.Entities.Base;
using LorvoVel.Domain.Entities.Farms;
using LorvoVel.Domain.Entities.Lookups;
using LorvoVel.Domain.Entities.NamedParties;
using LorvoVel.Shared.Extensions;

namespace LorvoVel.Domain.Entities.TaxableAcreages;

public class TaxableAcreage : DomainEtlEntityBase, IHasAccountEntity, IHasFarmEntity, IHasStateEntity, IAuditableEntity
{
  public int AccountId { get; set; }
  public Account Account { get; set; }
  public int FarmId { get; set; }
  public Farm Farm { get; set; }
  public string ParcelNumber { get; set; }
  public decimal NumberOfAcres { get; set; }
  public string TownshipNumber { get; set; }
  public string TownshipName { get; set; }
  public int? CountyPartyId { get; set; }
  public NamedParty CountyParty { get; set; }
  public int? Section { get; set; }
  public int StateId { get; set; }
  public State State { get; set; }
  public string Range { get; set; }
  public string LegalDescription { get; set; }
  public string ZipCode { get; set; }

  public string GetAcreageId()
  {
    // The fallback order is the ETL id, then InternalId, then Id as text; blank or whitespace-only
    // values are skipped.
    return !string.IsNullOrWhiteSpace(EtlEntityId) ? EtlEntityId :
      !string.IsNullOrWhiteSpace(InternalId) ? InternalId : Id.ToString();
  }

  public int GetAcreageNumber()
  {
    // A non-numeric id leaves id at 0, so 0 means either an unparsable id or a real zero.
    int.TryParse(GetAcreageId(), out var id);
    return id;
  }

  public TaxableAcreage Clone()
  {
    // This is a shallow copy, so navigation objects such as Account, Farm and State are shared
    // with the original.
    var clone = (TaxableAcreage)MemberwiseClone();
    return clone;
  }

  string IAuditableEntity.Name => "TaxableAcreage";
  int? IAuditableEntity.AccountId => AccountId;
  int? IAuditableEntity.FarmId => FarmId;
  int? IAuditableEntity.DepartmentId => Account?.DepartmentId;
  int? IAuditableEntity.GLAccountId => null;
  IDictionary<string, object> IAuditableEntity.GetDetails() => this.GetPrimitiveProperties();

  public ICollection<string> AdditionalTrackedProperties { get; } = null;
}
