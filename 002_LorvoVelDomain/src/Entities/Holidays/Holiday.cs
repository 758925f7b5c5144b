/*
 * Models a named holiday date with a required type and an optional security id. It reports itself
 * to auditing under the fixed label "Holiday", using its own Name as the entity name and giving no
 * account, farm or GL account.
 */
using System.Text.Json.Serialization;
using LorvoVel.Domain.Entities.Base;
using LorvoVel.Domain.Entities.Lookups;
using LorvoVel.Shared.Converters;
using LorvoVel.Shared.Extensions;

namespace LorvoVel.Domain.Entities.Holidays;

public class Holiday : DomainEntityBase, IAuditableEntity
{
    public string Name { get; set; } = null!;

    /// <summary>
    /// Date is read and written as JSON through DateOnlyJsonConverter rather than the default
    /// handling.
    /// </summary>
    [JsonConverter(typeof(DateOnlyJsonConverter))]
    public DateOnly Date { get; set; }

    public int? SecurityId { get; set; }
    public int TypeId { get; set; }
    public HolidayType Type { get; set; } = null!;

    string IAuditableEntity.Name => "Holiday";
    string IAuditableEntity.EntityName => Name;
    int? IAuditableEntity.AccountId => null;
    int? IAuditableEntity.FarmId => null;
    int? IAuditableEntity.GLAccountId => null;
    IDictionary<string, object> IAuditableEntity.GetDetails() => this.GetPrimitiveProperties();
    public ICollection<string>? AdditionalTrackedProperties { get; } = null;
}
