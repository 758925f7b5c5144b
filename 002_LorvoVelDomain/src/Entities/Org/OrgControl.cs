/*
 * Holds organisation-wide control state: the processing dates, client settings and an
 * interest-processing flag. Both owned objects start as new instances, so they are not null on a
 * new record. Audit details include the processing-date fields but not the client settings.
 */
using System.Collections.Generic;
using LorvoVel.Domain.Entities.Base;
using LorvoVel.Shared.Extensions;
using LorvoVel.Shared.Utilities;

namespace LorvoVel.Domain.Entities.Org;

public class OrgControl : DomainEntityBase, IAuditableEntity
{
  public const string SystemOrgControlCode = "SYS";
  public ProcessingDate ProcessingDate { get; set; } = new ProcessingDate();
  public ClientAppSettings ClientAppSettings { get; set; } = new ClientAppSettings();

  string IAuditableEntity.Name => $"OrgControl";
  int? IAuditableEntity.AccountId => null;
  int? IAuditableEntity.FarmId => null;
  int? IAuditableEntity.GLAccountId => null;
  public bool IsProcessingInterest { get; set; }

  IDictionary<string, object> IAuditableEntity.GetDetails()
  {
    var details = this.GetPrimitiveProperties();
    AuditLogHelper.JoinOwnedTypeDetails(details, nameof(ProcessingDate), this.ProcessingDate);
    return details;
  }

  public ICollection<string> AdditionalTrackedProperties { get; } = null;
}
