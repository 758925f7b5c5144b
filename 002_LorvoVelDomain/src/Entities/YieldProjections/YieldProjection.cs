/*
 * Yield projection for a department's account, farm and security. Harvest and yield are worked out
 * on each read from owner share, owner percent and acres, not taken from the backing fields. It
 * records created, updated and deleted domain events; the updated and deleted events also carry
 * the original copy. For auditing it reports a fixed name and no GL account.
 */
using LorvoVel.Domain.Entities.Accounts;
using LorvoVel.Domain.Entities.Farms;
using LorvoVel.Domain.Entities.Org;
using LorvoVel.Domain.Entities.Securities;
using LorvoVel.Domain.Events.YieldProjections;
using LorvoVel.Domain.Events;
using LorvoVel.Shared.Extensions;

namespace LorvoVel.Domain.Entities.YieldProjections;

public class YieldProjection : DepartmentEntityBase, IAuditableEntity
{
    public ICollection<string> AdditionalTrackedProperties { get; } = null;
    private decimal _currentYield;
    private decimal _totalHarvest;

    public YieldProjection() { }

    public YieldProjection(int departmentId) : base(departmentId)
    {
    }

    public int AccountId { get; set; }
    public Account Account { get; set; }
    public decimal Acres { get; set; }

    public decimal CurrentYield
    {
        // Harvest per acre, and 0 when Acres is zero. Example: a TotalHarvest of 1200 over 10
        // acres gives 120.
        get => Acres != 0 ? TotalHarvest / Acres : 0;
        private set => _currentYield = value;
    }

    public decimal EstimatedYield { get; set; }
    public int FarmId { get; set; }
    public Farm Farm { get; set; }
    public bool FinStatement { get; set; }
    public decimal OwnerPercent { get; set; }
    public decimal OwnerShare { get; set; }
    /// <summary>
    /// OwnerPercent is a percentage, hence the division by 100. Example: 25 percent of 10 acres at
    /// 150 gives 375.
    /// </summary>
    public decimal OwnerShareProjected => OwnerPercent * Acres * EstimatedYield / 100;
    public int SecurityId { get; set; }
    public Security Security { get; set; }

    public decimal TotalHarvest
    {
        // Scales the owner's share back up to the whole harvest, and gives 0 when OwnerPercent is
        // not positive. Example: a share of 300 at 25 percent gives 1200.
        get => OwnerPercent > 0 ? OwnerShare / OwnerPercent * 100 : 0;
        private set => _totalHarvest = value;
    }

    public decimal BudgetBu { get; set; }
    public decimal BudgetPercentage { get; set; }

    public void SetBudgetValues(decimal ownerShare, decimal unitPrice)
    {
        BudgetBu = ownerShare;
        BudgetPercentage = unitPrice;
    }

    public void AddYieldProjectionCreatedDomainEvent() =>
        DomainEvents.Add(new YieldProjectionCreatedEvent(this));
    public void AddYieldProjectionUpdatedDomainEvent(YieldProjection original) =>
            DomainEvents.Add(new YieldProjectionUpdatedEvent(this, original));
    public void AddYieldProjectionDeletedDomainEvent(YieldProjection original) =>
            DomainEvents.Add(new YieldProjectionDeletedEvent(this, original));

    string IAuditableEntity.Name => "YieldProjection";
    int? IAuditableEntity.AccountId => AccountId;
    int? IAuditableEntity.FarmId => FarmId;
    int? IAuditableEntity.DepartmentId => DepartmentId;
    int? IAuditableEntity.GLAccountId => null;
    /// <summary>
    /// Audit details are the entity's primitive properties, taken through the shared extension
    /// method.
    /// </summary>
    IDictionary<string, object> IAuditableEntity.GetDetails() => this.GetPrimitiveProperties();
}
