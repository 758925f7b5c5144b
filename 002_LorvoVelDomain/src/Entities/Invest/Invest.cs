/*
 * Stores, for one account and farm, the operating income and begin value for five years, an end
 * value, a percentage change and begin and end values per acre, plus an optional department and
 * comment. Auditing reports the account and farm ids and lists BeginValueYear1 and
 * CurrentBeginValuePerAcre as AdditionalTrackedProperties.
 */
using LorvoVel.Domain.Entities.Accounts;
using LorvoVel.Domain.Entities.Base;
using LorvoVel.Domain.Entities.Farms;
using LorvoVel.Domain.Entities.Org;
using LorvoVel.Shared.Extensions;

namespace LorvoVel.Domain.Entities.Invest;

public class Invest : DomainEntityBase, IAuditableEntity, IDepartmentEntity
{
    public int AccountId { get; set; }
    public int FarmId { get; set; }
    public int? DepartmentId { get; set; }
    public Account Account { get; set; } = null!;
    public Farm Farm { get; set; } = null!;
    public Department? Department { get; set; } = null!;
    public decimal OperatingIncomeYear1 { get; set; }
    public decimal OperatingIncomeYear2 { get; set; }
    public decimal OperatingIncomeYear3 { get; set; }
    public decimal OperatingIncomeYear4 { get; set; }
    public decimal OperatingIncomeYear5 { get; set; }
    public decimal BeginValueYear1 { get; set; }
    public decimal BeginValueYear2 { get; set; }
    public decimal BeginValueYear3 { get; set; }
    public decimal BeginValueYear4 { get; set; }
    public decimal BeginValueYear5 { get; set; }
    public decimal EndValue { get; set; }
    /// <summary>
    /// This is a double while the money fields are decimal, so combining them in arithmetic needs
    /// an explicit conversion.
    /// </summary>
    public double PercentChangeInValue { get; set; }
    public decimal CurrentBeginValuePerAcre { get; set; }
    public decimal CurrentEndValuePerAcre { get; set; }
    public string? Comment { get; set; }
    /// <summary>
    /// Only the id changes here; the Department navigation is left as it was.
    /// </summary>
    public void SetDepartmentId(int? departmentId) => DepartmentId = departmentId;

    string IAuditableEntity.Name => "Invest";
    int? IAuditableEntity.AccountId => AccountId;
    int? IAuditableEntity.FarmId => FarmId;
    int? IAuditableEntity.GLAccountId => null;
    IDictionary<string, object> IAuditableEntity.GetDetails() => this.GetPrimitiveProperties();
    public ICollection<string>? AdditionalTrackedProperties { get; } = new List<string>
    {
        nameof(BeginValueYear1), nameof(CurrentBeginValuePerAcre)
    };
}
