// filename: TransactionMetadata.cs

using LorvoVel.Domain.Entities.Base;
using LorvoVel.Shared.Extensions;

namespace LorvoVel.Domain.Entities.Transactions;

/// <summary>
/// Audit-tracked record pairing a transaction sequence with a free-form metadata string; it reports
/// no account, farm or GL account to the audit.
/// </summary>
public class TransactionMetadata : EntityBase, IAuditableEntity
{
    public ICollection<string>? AdditionalTrackedProperties { get; } = null!;

    // Properties for TransactionMetadata
    public int Sequence { get; set; }
    /// <summary>
    /// Stored as given; nothing here parses or validates its content.
    /// </summary>
    public string? Metadata { get; set; }
    string IAuditableEntity.Name => "TransactionMetadata";

    int? IAuditableEntity.AccountId => default;

    int? IAuditableEntity.FarmId => default;

    int? IAuditableEntity.GLAccountId => default;

    IDictionary<string, object?> IAuditableEntity.GetDetails() => this.GetPrimitiveProperties();
}
