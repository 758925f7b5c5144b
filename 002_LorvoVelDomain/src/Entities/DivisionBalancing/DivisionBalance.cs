/*
 * Stores one dated balancing record for an optionally linked department. It keeps the previous
 * balance and the day's movements as separate decimal fields, and also holds the fee amounts and
 * flags for confirmation and manual creation. The type computes nothing from these amounts, so any
 * running total is worked out elsewhere. For auditing, GetPrimitiveProperties supplies the
 * details, and the account, farm and GL account ids are unset getters that always return null.
 */
using LorvoVel.Domain.Entities.Org;
using System.Text.Json.Serialization;
using LorvoVel.Domain.Entities.Base;
using LorvoVel.Domain.Extensions;
using LorvoVel.Shared.Converters;
using LorvoVel.Shared.Extensions;

namespace LorvoVel.Domain.Entities.DivisionBalancing;

public class DivisionBalance : DomainEntityBase, IAuditableEntity
{
    public DivisionBalance()
    {
    }

    /// <summary>
    /// DepartmentId and Department are both nullable, so a record can exist with no department
    /// attached.
    /// </summary>
    public int? DepartmentId { get; set; }
    public Department? Department { get; set; }
    public string? UserDefinedName { get; set; }
    /// <summary>
    /// ProcessingDate is a DateOnly, so it is serialized through the shared DateOnlyJsonConverter
    /// and not through the default System.Text.Json handling.
    /// </summary>
    [JsonConverter(typeof(DateOnlyJsonConverter))]
    public DateOnly ProcessingDate { get; set; }
    public decimal PreviousBalance { get; set; }
    public decimal CashManagement { get; set; }
    public decimal Deposits { get; set; }
    public decimal ChecksIssued { get; set; }
    public decimal EscrowDeposits { get; set; }
    public decimal EscrowChecksIssued { get; set; }
    public decimal FeesTakenToday { get; set; }
    public decimal MiscItems { get; set; }
    public decimal PreviousFeeBalance { get; set; }
    public decimal LessFeesTransferred { get; set; }
    public bool IsConfirmed { get; set; }
    public bool IsManuallyCreated { get; set; }

    string IAuditableEntity.Name => nameof(DivisionBalance);
    int? IAuditableEntity.AccountId { get; }
    int? IAuditableEntity.FarmId { get; }
    int? IAuditableEntity.GLAccountId { get; }
    IDictionary<string, object?> IAuditableEntity.GetDetails() => this.GetPrimitiveProperties();
    public ICollection<string>? AdditionalTrackedProperties { get; } = default!;
}
