/*
 * Records the balance of one security within a department balancing, as a security link, an
 * optional unit count and a cost. Through IAuditableEntity it reports a fixed entity name and
 * supplies audit details from GetPrimitiveProperties. The account, farm and GL account ids are
 * getter-only with no initializer, so they always read null.
 */
using LorvoVel.Domain.Entities.Base;
using LorvoVel.Domain.Entities.Securities;
using LorvoVel.Domain.Extensions;
using LorvoVel.Shared.Extensions;

namespace LorvoVel.Domain.Entities.DepartmentBalancing;

public class AssetSecurityBalance : DomainEntityBase, IAuditableEntity
{
    public AssetSecurityBalance()
    {
    }
    
    public int DepartmentBalancingId { get; set; }
    public int SecurityId { get; set; }
    /// <summary>
    /// The null-forgiving default means this stays null until the navigation is assigned or loaded,
    /// even though it is typed non-nullable.
    /// </summary>
    public Security Security { get; set; } = default!;
    /// <summary>
    /// Units is nullable, so a balance can carry a cost with no unit count at all.
    /// </summary>
    public decimal? Units { get; set; }
    public decimal Cost { get; set; }

    string IAuditableEntity.Name => nameof(AssetSecurityBalance);
    int? IAuditableEntity.AccountId { get; }
    int? IAuditableEntity.FarmId { get; }
    int? IAuditableEntity.GLAccountId { get; }
    IDictionary<string, object?> IAuditableEntity.GetDetails() => this.GetPrimitiveProperties();
    public ICollection<string>? AdditionalTrackedProperties { get; } = default!;
}
