/*
 * A general-ledger account record that can be created empty, with just a name, or with the
 * identifiers that its base type takes. It also reports itself to auditing through explicit
 * IAuditableEntity members. Auditing identifies it by number and name and links it to no account
 * or farm.
 */
namespace LorvoVel.Domain.Entities.GLAccounts;

public class GLAccount : DomainEtlEntityBase, IAuditableEntity
{
    public string? Name { get; set; } = null;

    public ICollection<string> AdditionalTrackedProperties { get; } = null;

    public GLAccount() { }

    public GLAccount(string name) => Name = name;

    public GLAccount(string internalId, string publicId, string orgControlCode, string? etlEntityId = null) : base(internalId, publicId, orgControlCode, etlEntityId)
    {
    }

    public int Number { get; set; }
    public int? TypeId { get; set; }
    public GLAccountType? Type { get; set; }
    public int? StatementLineId { get; set; }
    public StatementLine? StatementLine { get; set; }
    public bool? Inventory { get; set; }
    public int? NonFarmLevelId { get; set; }
    public NonFarmLevel? NonFarmLevel { get; set; }
    public bool? Summarize { get; set; }
    public bool? OperatingAccount { get; set; }
    public bool? Taxable { get; set; }
    public int? TaxWorksheetId { get; set; }
    public TaxWorksheet? TaxWorksheet { get; set; }
    public bool? BudgetSummary { get; set; }
    public decimal FeeRate { get; set; }
    public bool? Misc1099 { get; set; }
    private ICollection<Security> _securities = new HashSet<Security>();
    /// <summary>
    /// Each read copies the private set into a new list and wraps it as read-only, so callers
    /// cannot change the backing collection through this property.
    /// </summary>
    public IReadOnlyCollection<Security> Securities => _securities.ToList().AsReadOnly();


    string IAuditableEntity.Name => "GLAccount";

    /// <summary>
    /// Number and Name are joined with a space, so account 4010 named "Seed" gives "4010 Seed"; a
    /// null Name leaves just "4010 ".
    /// </summary>
    string IAuditableEntity.EntityName => $"{Number} {Name}";

    int? IAuditableEntity.AccountId => null;

    int? IAuditableEntity.FarmId => null;

    /// <summary>
    /// Uses the Id from the base type, so an entity that has not been saved reports whatever
    /// default Id it holds.
    /// </summary>
    int? IAuditableEntity.GLAccountId => Id;

    IDictionary<string, object?> IAuditableEntity.GetDetails() => this.GetPrimitiveProperties();
}
