/*
 * Holds a decimal factor for one security on a given day. It reports to auditing under the fixed
 * label "InterestRate" with no account, farm or GL account id.
 */
using LorvoVel.Domain.Entities.Base;
using System.ComponentModel.DataAnnotations.Schema;
using LorvoVel.Domain.Entities.Securities;
using LorvoVel.Shared.Extensions;

namespace LorvoVel.Domain.Entities.InterestRates;

public class InterestRate : EntityBase, IAuditableEntity
{
    public DateOnly Day { get; set; }
    public decimal Factor { get; set; }
    public int SecurityId { get; set; }
    public Security? Security { get; set; }

    string IAuditableEntity.Name => "InterestRate";
    int? IAuditableEntity.AccountId => null;
    int? IAuditableEntity.FarmId => null;
    int? IAuditableEntity.GLAccountId => null;
    IDictionary<string, object> IAuditableEntity.GetDetails() => this.GetPrimitiveProperties();
    public ICollection<string>? AdditionalTrackedProperties { get; } = null;

    /// <summary>
    /// NotMapped keeps Editable out of the database mapping, so it exists only in memory and starts
    /// as false.
    /// </summary>
    [NotMapped] public bool Editable { get; set; } = false;
}
