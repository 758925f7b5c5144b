/*
 * Stores operator details (nickname, spouse, financial statement date, home county, township and
 * section) for one party, referenced by PartyId. It also supplies audit data: the name "Operator",
 * the nickname as the entity name, null account, farm and GL ids, and the primitive properties as
 * details.
 */
namespace LorvoVel.Domain.Entities.NamedParties;

public class Operator : DomainEtlEntityBase, IAuditableEntity
{
    [StringLength(18)]
    public string Nickname { get; set; }

    [StringLength(40)]
    public string SpousesName { get; set; }

    public DateTimeOffset? FinancialStatementDate { get; set; }

    [StringLength(20)]
    public string HomeCounty { get; set; }

    [StringLength(20)]
    public string HomeTownship { get; set; }

    public int? HomeSection { get; set; }

    public int PartyId { get; set; }
    
    public NamedParty NamedParty { get; private set; } = null;

    public ICollection<string> AdditionalTrackedProperties { get; } = null;

    #region IAuditableEntity
    string IAuditableEntity.Name => "Operator";

    /// <summary>
    /// The audit entity name is just the nickname, so a null nickname gives no label.
    /// </summary>
    string IAuditableEntity.EntityName => Nickname;

    int? IAuditableEntity.AccountId => null;

    int? IAuditableEntity.FarmId => null;

    int? IAuditableEntity.GLAccountId => null;

    IDictionary<string, object> IAuditableEntity.GetDetails() => this.GetPrimitiveProperties();
    #endregion
}
