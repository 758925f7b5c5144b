/*
 * Stores a dated balance for an optionally linked bank account, with an optional user-defined name
 * and an optional adjustment type id. It also carries the same confirmation and manual-creation
 * flags as the division balance. Auditing works through GetPrimitiveProperties, with null account,
 * farm and GL account ids.
 */
using System.Text.Json.Serialization;
using LorvoVel.Domain.Entities.Base;
using LorvoVel.Domain.Entities.Lookups;
using LorvoVel.Domain.Extensions;
using LorvoVel.Shared.Converters;
using LorvoVel.Shared.Extensions;

namespace LorvoVel.Domain.Entities.DivisionBalancing;

public class DivisionBankBalance : DomainEntityBase, IAuditableEntity
{
    public DivisionBankBalance()
    {
    }
    
    [JsonConverter(typeof(DateOnlyJsonConverter))]
    public DateOnly ProcessingDate { get; set; }
    public string? UserDefinedName { get; set; }
    public int? BankAccountId { get; set; }
    public BankAccount? BankAccount { get; set; }
    public decimal Balance { get; set; }
    /// <summary>
    /// Only the id is held here, with no navigation property, so any adjustment type has to be
    /// resolved by the caller.
    /// </summary>
    public int? AdjustmentTypeId { get; set; }
    public bool IsConfirmed { get; set; }
    public bool IsManuallyCreated { get; set; }

    string IAuditableEntity.Name => nameof(DivisionBankBalance);
    int? IAuditableEntity.AccountId { get; }
    int? IAuditableEntity.FarmId { get; }
    int? IAuditableEntity.GLAccountId { get; }
    IDictionary<string, object?> IAuditableEntity.GetDetails() => this.GetPrimitiveProperties();
    public ICollection<string>? AdditionalTrackedProperties { get; } = default!;
}
