/*
 * Holds one security's cash movement for a department balancing, with the prior day's total and
 * today's debits and credits. Total and Current are computed on each read and never stored. The
 * entity audits itself like the other balancing records, and its account, farm and GL ids always
 * read null.
 */
using LorvoVel.Domain.Entities.Base;
using LorvoVel.Domain.Entities.Securities;
using LorvoVel.Domain.Extensions;
using LorvoVel.Shared.Extensions;

namespace LorvoVel.Domain.Entities.DepartmentBalancing;

public class CashManagementDetails : DomainEntityBase, IAuditableEntity
{
    public CashManagementDetails()
    {
    }
    
    public int DepartmentBalancingId { get; set; }
    public int SecurityId { get; set; }
    public Security Security { get; set; } = default!;
    public decimal YesterdayTotal { get; set; }
    public decimal Debit { get; set; }
    public decimal Credit { get; set; }
    public decimal AssetTrialBalance { get; set; }
    /// <summary>
    /// Credits add and debits subtract: with Credit 50 and Debit 200, Total is -150.
    /// </summary>
    public decimal Total => Credit - Debit;

    /// <summary>
    /// Rolls the prior total forward: with YesterdayTotal 500 and the Total of -150 above, Current
    /// is 350.
    /// </summary>
    public decimal Current => YesterdayTotal + Total;

    string IAuditableEntity.Name => nameof(CashManagementDetails);
    int? IAuditableEntity.AccountId { get; }
    int? IAuditableEntity.FarmId { get; }
    int? IAuditableEntity.GLAccountId { get; }
    IDictionary<string, object?> IAuditableEntity.GetDetails() => this.GetPrimitiveProperties();
    public ICollection<string>? AdditionalTrackedProperties { get; } = default!;
}
