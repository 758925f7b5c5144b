/*
 * A grain sale for one account, farm and security, holding inventory, bushels sold, price and
 * settlement figures. It carries the identity, row-version, domain-event and created/modified
 * fields itself rather than from a domain base type. UpdateFrom copies business values from
 * another instance onto this one. OnAdded and OnUpdated stamp the audit fields, which only this
 * type and its subclasses can set.
 */
using System.Text.Json.Serialization;

namespace LorvoVel.Domain.Entities.GrainSales;

public class GrainSale : EntityBase, IHasAccountEntity, IHasFarmEntity, IAuditableEntity
{
    public GrainSale()
    {
    }

    public decimal? BushelsToSellForSorting { get; set; }

    public int? DepartmentId { get; set; }
    public int? OfficerId { get; set; }
    public int AccountId { get; set; }
    public Account? Account { get; set; }
    public string? AccountShortName { get; set; }
    public string? AccountInternalId { get; set; }
    public int FarmId { get; set; }
    public Farm? Farm { get; set; }
    public string? FarmShortName { get; set; }
    public string? FarmInternalId { get; set; }
    public int SecurityId { get; set; }
    public Security? Security { get; set; }
    public decimal BeginningInventory { get; set; }
    public int TypeId { get; set; }
    public GrainSaleType? Type { get; set; }
    public decimal PercentageSold { get; set; }
    public decimal AvgPrice { get; set; }
    public decimal BushelsSold { get; set; }
    public decimal GrossSold { get; set; }
    public decimal FreeBushels { get; set; }
    public decimal? BushelsToSell { get; set; }
    public bool DiscrMktg { get; set; }
    public decimal CurrentBushels { get; set; }
    public decimal SettledBushels { get; set; }
    public string EtlEntityId { get; private set; }
    public int CreatedByUser { get; protected set; }
    public DateTimeOffset CreatedDate { get; protected set; }
    public int LastModifiedByUser { get; protected set; }
    public DateTimeOffset LastModifiedDate { get; protected set; }

    /// <summary>
    /// Copies sale figures, department, officer and the denormalized account and farm names and
    /// IDs. It does not copy the Account, Farm, Security or Type navigations, the identity fields,
    /// RowVersion or the audit stamps. Setting the foreign-key IDs alone may therefore leave loaded
    /// navigations pointing at the old records.
    /// </summary>
    public void UpdateFrom(GrainSale grainSale)
    {
        AccountId = grainSale.AccountId;
        FarmId = grainSale.FarmId;
        SecurityId = grainSale.SecurityId;
        BeginningInventory = grainSale.BeginningInventory;
        TypeId = grainSale.TypeId;
        PercentageSold = grainSale.PercentageSold;
        AvgPrice = grainSale.AvgPrice;
        BushelsSold = grainSale.BushelsSold;
        GrossSold = grainSale.GrossSold;
        FreeBushels = grainSale.FreeBushels;
        // The source's BushelsToSell is written into BushelsToSellForSorting; this object's own
        // BushelsToSell is left as it was.
        BushelsToSellForSorting = grainSale.BushelsToSell;
        DiscrMktg = grainSale.DiscrMktg;
        CurrentBushels = grainSale.CurrentBushels;
        SettledBushels = grainSale.SettledBushels;
        DepartmentId = grainSale.DepartmentId;
        OfficerId = grainSale.OfficerId;
        AccountInternalId = grainSale.AccountInternalId;
        AccountShortName = grainSale.AccountShortName;
        FarmInternalId = grainSale.FarmInternalId;
        FarmShortName = grainSale.FarmShortName;
    }

    string IAuditableEntity.Name => "GrainSale";

    int? IAuditableEntity.AccountId => AccountId;

    int? IAuditableEntity.FarmId => FarmId;

    int? IAuditableEntity.GLAccountId => null;

    IDictionary<string, object?> IAuditableEntity.GetDetails() => this.GetPrimitiveProperties();

    /// <summary>
    /// Sets both created and last-modified to the same time and user, so a new record looks as if
    /// it was last changed when it was created.
    /// </summary>
    public void OnAdded(DateTimeOffset createdDate, int createdByUser)
    {
        CreatedDate = createdDate;
        CreatedByUser = createdByUser;
        LastModifiedDate = createdDate;
        LastModifiedByUser = createdByUser;
    }

    /// <summary>
    /// Touches only the last-modified pair, so the creation stamp set by OnAdded is kept.
    /// </summary>
    public void OnUpdated(DateTimeOffset lastModifiedDate, int lastModifiedByUser)
    {
        LastModifiedDate = lastModifiedDate;
        LastModifiedByUser = lastModifiedByUser;
    }

    public string? InternalId { get; set; } = null;

    /// <summary>
    /// Each new instance gets a fresh GUID in "N" format: 32 hex digits without hyphens.
    /// </summary>
    public string PublicId { get; set; } = Guid.NewGuid().ToString("N");

    public string? OrgControlCode { get; private set; } = null;

    /// <summary>
    /// Left out of JSON and empty by default.
    /// </summary>
    [JsonIgnore]
    public byte[] RowVersion { get; set; } = Array.Empty<byte>();


    /// <summary>
    /// Excluded from JSON so raised events are not serialized with the entity.
    /// </summary>
    [JsonIgnore]
    public IList<IDomainEvent> DomainEvents { get; private set; } = new List<IDomainEvent>();

    public ICollection<string>? AdditionalTrackedProperties { get; } = null;
}
