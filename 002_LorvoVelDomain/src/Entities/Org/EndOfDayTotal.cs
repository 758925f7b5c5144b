/*
 * Stores one day's credit and debit totals for a security within a department, keyed by processing
 * date. The date is serialized through a DateOnly JSON converter, and audit entries report only
 * the department.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using LorvoVel.Domain.Entities.Base;
using LorvoVel.Domain.Entities.Securities;
using LorvoVel.Shared.Converters;
using LorvoVel.Shared.Extensions;

namespace LorvoVel.Domain.Entities.Org;

public class EndOfDayTotal : DomainEntityBase, IAuditableEntity
{
  [JsonConverter(typeof(DateOnlyJsonConverter))]
  public DateOnly ProcessingDate { get; set; }

  public Department Department { get; set; }
  public int DepartmentId { get; set; }
  public Security Security { get; set; }
  public int SecurityId { get; set; }
  /// <summary>
  /// Credits and debits stay as separate sums; a day with 500 in credits and 200 in debits is
  /// stored as 500 and 200, not as a net 300.
  /// </summary>
  public decimal CreditAmount { get; set; }
  public decimal DebitAmount { get; set; }

  string IAuditableEntity.Name => $"EndOfDayTotal";
  int? IAuditableEntity.AccountId => null;
  int? IAuditableEntity.FarmId => null;
  int? IAuditableEntity.DepartmentId => DepartmentId;
  int? IAuditableEntity.GLAccountId => null;
  IDictionary<string, object> IAuditableEntity.GetDetails() => this.GetPrimitiveProperties();

  public ICollection<string> AdditionalTrackedProperties { get; } = null;
}
