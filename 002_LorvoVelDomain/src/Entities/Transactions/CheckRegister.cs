/*
 * Holds a flat check-register row. It carries a check's amount, dates, number, status and
 * department, together with the payee's first, last and organization names and the issuer's names
 * as plain strings rather than navigation links. The row has its own Id. In the audit log it
 * appears as CheckRegister with only its department id, and account, farm and GL account always
 * report null.
 */
using LorvoVel.Domain.Entities.Base;
using LorvoVel.Domain.Entities.Lookups;
using LorvoVel.Domain.Entities.NamedParties;
using LorvoVel.Shared.Extensions;

namespace LorvoVel.Domain.Entities.Transactions;

public class CheckRegister : IEntity<int>, IAuditableEntity
{
    public int Id { get; set; }
    public decimal Amount { get; set; }
    public DateTime? PostWritten { get; set; }
    public DateTime? DateCleared { get; set; }
    public bool? RealEstate { get; set; }
    public int? CheckNumber { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string OrgName { get; set; }
    public int CheckStatusId { get; set; }
    public CheckStatus CheckStatus { get; set; }
    public int DepartmentId { get; set; }
    public string IssuerFirstName { get; set; }
    public string IssuerLastName { get; set; }
    public string IssuerDisplayName { get; set; }

    public ICollection<string> AdditionalTrackedProperties { get; } = null;

    string IAuditableEntity.Name => "CheckRegister";
    int? IAuditableEntity.AccountId => null;
    int? IAuditableEntity.FarmId => null;
    int? IAuditableEntity.DepartmentId => DepartmentId;
    int? IAuditableEntity.GLAccountId => null;
    IDictionary<string, object> IAuditableEntity.GetDetails() => this.GetPrimitiveProperties();
}
