/*
 * Records one department's cash balancing for a processing date. It holds the prior balance, the
 * cash-management, income, expense, misc and fee groups, and asset unit and cost totals. Ending
 * cash and current asset figures are recomputed from these parts on every read and are not stored.
 * SetSubmittedStatus marks the record submitted and queues a submitted event, while callers queue
 * the all-balanced event separately. Auditing flattens the five owned groups into the detail
 * dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using LorvoVel.Domain.Entities.Base;
using LorvoVel.Domain.Entities.Lookups;
using LorvoVel.Domain.Entities.Org;
using LorvoVel.Domain.Events;
using LorvoVel.Domain.Events.DepartmentBalancing;
using LorvoVel.Shared.Converters;
using LorvoVel.Shared.Extensions;
using LorvoVel.Shared.Utilities;

namespace LorvoVel.Domain.Entities.DepartmentBalancing;

public class DepartmentBalancing : DomainEntityBase, IAuditableEntity
{
    [JsonConverter(typeof(DateOnlyJsonConverter))]
    public DateOnly ProcessingDate { get; set; }

    public int DepartmentId { get; set; }
    public Department Department { get; set; } = null!;
    public decimal PreviousCashBalance { get; set; }
    public decimal FarmCashBalance { get; set; }

    /// <summary>
    /// Recomputed on each read; the Fee group does not enter it.
    /// </summary>
    public decimal EndingCashBalance => GetEndingCashBalance();

    public CashManagement CashManagement { get; set; } = new();

    public Income Income { get; set; } = new();

    public Expenses Expenses { get; set; } = new();

    public Misc Misc { get; set; } = new();

    public Fee Fee { get; set; } = new();

    public ICollection<CashManagementDetails> CashManagementDetails { get; set; } =
        new List<CashManagementDetails>();

    public decimal CashManagementDetailsTotal => CashManagementDetails.Sum(d => d.Total);

    public decimal? YesterdayAssetUnits { get; set; }
    public decimal YesterdayAssetCost { get; set; }

    public decimal? TodayMiscUnits { get; set; }
    public decimal TodayMiscCost { get; set; }

    public ICollection<AssetSecurityBalance> AssetSecurityBalances { get; set; } = new List<AssetSecurityBalance>();

    /// <summary>
    /// Uses lifted nullable addition: a null YesterdayAssetUnits makes the whole result null, while
    /// null misc or security units count as 0. Example: 10 + 2 + (3 + null) gives 15.
    /// </summary>
    public decimal? CurrentAssetUnits => YesterdayAssetUnits + (TodayMiscUnits ?? 0) + AssetSecurityBalances.Sum(s => s.Units ?? 0);

    public decimal CurrentAssetCost => YesterdayAssetCost + TodayMiscCost +
                                       AssetSecurityBalances.Sum(s => s.Cost);

    public int? StatusId { get; set; }

    public ICollection<string>? AdditionalTrackedProperties { get; } = null;

    private decimal GetEndingCashBalance()
    {
        // Example: 1000 previous + 0 cash management + 500 income - 200 expenses - 50 misc gives
        // 1250.
        return PreviousCashBalance + CashManagement.Total + Income.Total - Expenses.Total - Misc.Total;
    }

    public void AddBalancingSubmittedDomainEvent()
    {
        DomainEvents.Add(new DepartmentBalancingSubmittedEvent(this));
    }

    public void AddAllDepartmentsAreBalancedForTheDayEvent()
    {
        DomainEvents.Add(new AllDepartmentsAreBalancedForTheDayEvent(this));
    }

    /// <summary>
    /// Each call queues another submitted event, so calling it twice on one instance raises the
    /// event twice.
    /// </summary>
    public void SetSubmittedStatus()
    {
        StatusId = DepartmentBalancingStatus.Submitted.Id;
        AddBalancingSubmittedDomainEvent();
    }
    
    string IAuditableEntity.Name => "DepartmentBalancing";
    int? IAuditableEntity.AccountId => null;
    int? IAuditableEntity.FarmId => null;
    int? IAuditableEntity.DepartmentId => DepartmentId;
    int? IAuditableEntity.GLAccountId => null;

    IDictionary<string, dynamic?> IAuditableEntity.GetDetails()
    {
        // Starts from the primitive properties, then joins in the five owned groups, each passed
        // with its property name.
        var details = this.GetPrimitiveProperties();

        details.JoinOwnedTypeDetails(nameof(CashManagement), CashManagement);
        details.JoinOwnedTypeDetails(nameof(Income), Income);
        details.JoinOwnedTypeDetails(nameof(Expenses), Expenses);
        details.JoinOwnedTypeDetails(nameof(Misc), Misc);
        details.JoinOwnedTypeDetails(nameof(Fee), Fee);

        return details;
    }
}
