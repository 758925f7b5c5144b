/*
 * A general-ledger balance for one GL account, optionally scoped to an account and a farm. It
 * holds current, prior-month and debit and credit totals. It reports itself to auditing under the
 * fixed name "GLBalance".
 */
using System.Text.Json.Serialization;

namespace LorvoVel.Domain.Entities.GLBalances;

public class GLBalance : DomainEtlEntityBase, IAuditableEntity
{
    public ICollection<string>? AdditionalTrackedProperties { get; } = null;

    public GLBalance() { }

    /// <summary>
    /// Has no setter or initializer, so it stays null; the audit name comes from the explicit
    /// member below instead.
    /// </summary>
    public string? Name { get; }

    string IAuditableEntity.Name => "GLBalance";

    public int? AccountId { get; set; }
    public Account? Account { get; set; }
    public int GLAccountId { get; set; }
    public GLAccount? GLAccount { get; set; }
    public decimal CurrentBalance { get; set; }
    public int? FarmId { get; set; }
    public Farm? Farm { get; set; }
    public decimal FeeRate { get; set; }
    public decimal PrevMoBal { get; set; }
    public decimal TotalCredit { get; set; }
    public decimal TotalDebit { get; set; }

    int? IAuditableEntity.AccountId => AccountId;

    int? IAuditableEntity.FarmId => FarmId;

    int? IAuditableEntity.GLAccountId => GLAccountId;

    IDictionary<string, object?> IAuditableEntity.GetDetails() => this.GetPrimitiveProperties();
}
