/*
 * Represents a farm within a department and account. It holds identifying, acreage, valuation,
 * lease, status and compliance data, and owns collections of operators, features, commitments,
 * yield projections, taxable acreages, ticklers and assets. The collections sit in private sets
 * and are exposed only as read-only copies, and AddCommitment is the one method that adds to any
 * of them. The constructor and Update record domain events, and a short-name change adds its own
 * event. The remaining members derive values on read, such as non-tillable acres, value per acre,
 * the owner's share after operator percentages, commitment sums and current yield.
 */
using LorvoVel.Domain.Entities.Assets;
using LorvoVel.Domain.Entities.Accounts;
using LorvoVel.Domain.Entities.Base;
using LorvoVel.Domain.Entities.Lookups;
using LorvoVel.Domain.Entities.Org;
using LorvoVel.Domain.Entities.TaxableAcreages;
using LorvoVel.Domain.Entities.Users;
using LorvoVel.Domain.Extensions;
using LorvoVel.Domain.Events.Farms;
using LorvoVel.Shared.Extensions;
using System.ComponentModel.DataAnnotations.Schema;
using LorvoVel.Domain.Entities.Commitment;
using LorvoVel.Domain.Entities.FarmOperators;
using LorvoVel.Domain.Entities.FiscalYearEnd;
using LorvoVel.Domain.Entities.Ticklers;
using LorvoVel.Domain.Entities.YieldProjections;

namespace LorvoVel.Domain.Entities.Farms;

public class Farm : DepartmentEntityBase, IHasInternalId, IHasAccountEntity, IHasStateEntity, IAuditableEntity
{
    public Farm() { }

    #region Construct

    /// <summary>
    /// The department id goes to the base class, and the farmFeatures list reference becomes the
    /// backing collection as is, so later changes to that list by the caller show up on the farm.
    /// </summary>
    public Farm(int departmentId, string farmName, string shortName, string county, int stateId, decimal totalAcres, decimal tillableAcres, int statusId, decimal totalValue, DateTime totalValueDate, decimal? estimatedAnnualFee, string ascsNumber, int farmManagerId, int? farmClassId, List<FarmFeature> farmFeatures, DateTime? leaseRenewalDate, DateTime? leaseExpirationDate, DateTime dateOpened, int openReasonId, bool? complianceFlag, bool? highlyErodibleLand, bool? wetLand, string? grainMarketInstructions, string notes, decimal? capitalExpenditureLimit, decimal? repairExpenditure, int accountId) : base(departmentId)
    {
        FarmName = farmName;
        ShortName = shortName;
        County = county;
        StateId = stateId;
        TotalAcres = totalAcres;
        TillableAcres = tillableAcres;
        StatusId = statusId;
        TotalValue = totalValue;
        TotalValueDate = totalValueDate;
        EstimatedAnnualFee = estimatedAnnualFee;
        AscsNumber = ascsNumber;
        FarmManagerId = farmManagerId;
        FarmClassId = farmClassId;
        _farmFeatures = farmFeatures;
        LeaseRenewalDate = leaseRenewalDate;
        LeaseExpirationDate = leaseExpirationDate;
        DateOpened = dateOpened;
        OpenReasonId = openReasonId;
        ComplianceFlag = complianceFlag;
        HighlyErodibleLand = highlyErodibleLand;
        WetLand = wetLand;
        GrainMarketInstructions = grainMarketInstructions;
        Notes = notes;
        CapitalExpenditureLimit = capitalExpenditureLimit;
        RepairExpenditure = repairExpenditure;
        AccountId = accountId;
        // The created event is added last, so its handlers see a fully populated farm.
        DomainEvents.Add(new FarmCreatedEvent(this));
    }
    #endregion
    public string FarmName { get; private set; } = default!;
    public string ShortName { get; private set; } = default!;
    public string County { get; private set; } = default!;

    public int StateId { get; set; }
    public State State { get; private set; } = default!;

    public decimal TotalAcres { get; private set; } 
    public decimal TillableAcres { get; private set; } 

    /// <summary>
    /// NonTillableAcres is computed on each read, for example 160 total acres minus 120 tillable
    /// acres gives 40. A negative result is not guarded against.
    /// </summary>
    public decimal NonTillableAcres => TotalAcres - TillableAcres;

    public int StatusId { get; set; }
    public AccountStatus Status { get; private set; } = default!;

    private decimal _valuePerAcre;

    public decimal TotalValue { get; private set; } 
    public decimal ValuePerAcre
    {
        // The getter always recomputes from TotalValue and TotalAcres and never reads the backing
        // field. For example, 1,000,000 over 160 acres gives 6250.00, 100 over 3 acres gives
        // 33.33, and zero acres gives 0, which avoids division by zero. decimal.Round uses
        // banker's rounding at midpoints.
        get => TotalAcres == decimal.Zero ? decimal.Zero : decimal.Round(TotalValue / TotalAcres, 2);
        private set => _valuePerAcre = value;
    }
    public DateTime TotalValueDate { get; set; }
    public decimal? EstimatedAnnualFee { get; private set; }
    public string AscsNumber { get; private set; } = default!;

    public User FarmManager { get; set; } = default!;
    public int FarmManagerId { get; set; }

    public int? FarmClassId { get; private set; } 
    public FarmClass? FarmClass { get; private set; }

    public DateTime? LeaseRenewalDate { get; set; }
    public DateTime? LeaseExpirationDate { get; set; }

    public DateTime DateOpened { get; set; }

    public int OpenReasonId { get; private set; }
    public OpenReason OpenReason { get; private set; } = default!;

    public DateTime? DateClosed { get; set; }

    public int? CloseReasonId { get; set; }
    public CloseReason? CloseReason { get; private set; } = default!;

    /// <summary>
    /// This field is not readonly because both the constructor and Update replace the whole
    /// collection with the caller's list.
    /// </summary>
    private ICollection<FarmFeature> _farmFeatures = new HashSet<FarmFeature>();

    public bool? ComplianceFlag { get; private set; } 

    public bool? HighlyErodibleLand { get; private set; } 

    public bool? WetLand { get; private set; } 

    public string? GrainMarketInstructions { get; private set; }
    public string? Notes { get; private set; }

    public decimal? CapitalExpenditureLimit { get; private set; } 
    public decimal? RepairExpenditure { get; private set; }

    public int AccountId { get; private set; }
    public Account Account { get; private set; }

    private readonly ICollection<TaxableAcreage> _taxableAcreages = new HashSet<TaxableAcreage>();

    private readonly ICollection<FarmOperator> _farmOperators = new HashSet<FarmOperator>();

    private readonly ICollection<Tickler> _ticklers = new HashSet<Tickler>();

    private readonly ICollection<YieldProjection> _yieldProjections = new HashSet<YieldProjection>();

    private readonly ICollection<Commitment.Commitment> _commitments = new HashSet<Commitment.Commitment>();

    private readonly ICollection<Asset> _assets = new HashSet<Asset>();
    public decimal LastYearIncome { get; private set; }
    public decimal LastYearExpense { get; private set; }
    public decimal LastYearOperationIncome { get; private set; }
    public decimal LastYearOperationExpense { get; private set; }

    /// <summary>
    /// Each read builds a new list copy, so changes to a returned collection never reach the farm,
    /// and every access allocates.
    /// </summary>
    public IReadOnlyCollection<TaxableAcreage> TaxableAcreages => _taxableAcreages.ToList().AsReadOnly();

    public IReadOnlyCollection<FarmFeature> FarmFeatures => _farmFeatures.ToList().AsReadOnly();

    public IReadOnlyCollection<FarmOperator> FarmOperators => _farmOperators.ToList().AsReadOnly();

    public IReadOnlyCollection<Tickler> Ticklers => _ticklers.ToList().AsReadOnly();

    public IReadOnlyCollection<YieldProjection> YieldProjections => _yieldProjections.ToList().AsReadOnly();

    public IReadOnlyCollection<Commitment.Commitment> Commitments => _commitments.ToList().AsReadOnly();

    public IReadOnlyCollection<Asset> Assets => _assets.ToList().AsReadOnly();

    [NotMapped]
    public decimal OwnerPercent
    {
        get
        {
            // A farm with no operators belongs wholly to the owner, so OwnerPercent is 100.
            if (!_farmOperators.Any()) return 100M;
            if (_farmOperators == null) return decimal.Zero;
            // Operators at 30 and 25 percent total 55, leaving 45 for the owner. Any total above
            // 100 gives 0 instead of a negative share.
            var totalOperatorPercent = _farmOperators.Sum(x => x.OperatorPercent);
            return totalOperatorPercent > 100M ? decimal.Zero : 100M - totalOperatorPercent;
        }
    }
    [NotMapped]
    public bool HasPrimaryOperator => _farmOperators.Any(x => x.PrimaryOperator);
    
    [NotMapped]
    public FarmOperator? PrimaryOperator => HasPrimaryOperator ? _farmOperators.First(x => x.PrimaryOperator) : null;

    #region Methods

    /// <summary>
    /// Returns the first id that parses as an int, trying InternalId first, then EtlEntityId, and
    /// finally the numeric Id. For example, InternalId "A12" fails to parse, and EtlEntityId "345"
    /// then yields 345.
    /// </summary>
    public int GetFarmNumber()
        => int.TryParse(InternalId, out var number)
            ? number
            : int.TryParse(EtlEntityId, out number)
                ? number
                : Id;
    
    /// <summary>
    /// Update assigns the navigation objects for state, status, class, open and close reason, and
    /// account, and does not assign their ids directly. Only FarmManagerId is set as an id. The
    /// clone is taken first so that FarmUpdatedEvent can carry the prior state.
    /// </summary>
    public void Update(string farmName, string shortName, string county, State state, decimal totalAcres, decimal tillableAcres, AccountStatus status, decimal totalValue, DateTime totalValueDate, decimal? estimatedAnnualFee, string ascsNumber, int farmManagerId, FarmClass farmClass, List<FarmFeature> farmFeatures, DateTime? leaseRenewalDate, DateTime? leaseExpirationDate, DateTime dateOpened, OpenReason openReason, bool? complianceFlag, bool? highlyErodibleLand, bool? wetLand, string? grainMarketInstructions, string notes, decimal? capitalExpenditureLimit, decimal? repairExpenditure, Account account, CloseReason? closeReason, DateTime? dateClosed)
    {
        Farm originalFarm = this.Clone();
        FarmName = farmName;
        // The comparison is ordinal and case-sensitive, so a change in case alone still raises
        // FarmShortNameChangedEvent.
        if (shortName != ShortName)
        {
            ShortName = shortName;
            DomainEvents.Add(new FarmShortNameChangedEvent(Id, shortName));
        }

        County = county;
        State = state;
        TotalAcres = totalAcres;
        TillableAcres = tillableAcres;
        Status = status;
        TotalValue = totalValue;
        TotalValueDate = totalValueDate;
        EstimatedAnnualFee = estimatedAnnualFee;
        AscsNumber = ascsNumber;
        FarmManagerId = farmManagerId;
        FarmClass = farmClass;
        _farmFeatures = farmFeatures;
        LeaseRenewalDate = leaseRenewalDate;
        LeaseExpirationDate = leaseExpirationDate;
        DateOpened = dateOpened;
        OpenReason = openReason;
        ComplianceFlag = complianceFlag;
        HighlyErodibleLand = highlyErodibleLand;
        WetLand = wetLand;
        GrainMarketInstructions = grainMarketInstructions;
        Notes = notes;
        CapitalExpenditureLimit = capitalExpenditureLimit;
        RepairExpenditure = repairExpenditure;
        Account = account;
        CloseReason = closeReason;
        DateClosed = dateClosed;
        DomainEvents.Add(new FarmUpdatedEvent(this, originalFarm));
    }
    
    public void AddDeleteEvent() => DomainEvents.Add(new FarmDeletedEvent(this));
    
    /// <summary>
    /// Sums bushels over the commitments for the security, narrowed further to one location when
    /// locationId is given. It returns 0 when nothing matches.
    /// </summary>
    public decimal GetCommitmentsSum(int securityId, int? locationId = null)
    {
        var commitments = Commitments.Where(c => c.SecurityId == securityId);
        if (locationId.HasValue)
        {
            commitments = commitments.Where(c => c.LocationId == locationId);
        }
        return commitments.Sum(c => c.Bushels);
    }
    
    /// <summary>
    /// First throws InvalidOperationException when no projection exists for the security. Otherwise
    /// the actual owner share is returned unless it is zero, in which case the projection is used.
    /// For example, an owner share of 0 with a projected share of 1200 returns 1200.
    /// </summary>
    public decimal GetCurrentYield(int securityId)
    {
        var projectedYield = YieldProjections.First(p => p.SecurityId == securityId).OwnerShareProjected;
        var currentYield = YieldProjections.First(p => p.SecurityId == securityId).OwnerShare;
        return currentYield == decimal.Zero ? projectedYield : currentYield;
    }

    public void AddCommitment(Commitment.Commitment commitment) => _commitments.Add(commitment);

    /// <summary>
    /// Copies the four prior-year figures from the totals and raises no event.
    /// </summary>
    public void SetFiscalYearTotals(FiscalYearTotals totals)
    {
        LastYearIncome = totals.Income;
        LastYearExpense = totals.Expense;
        LastYearOperationIncome = totals.OperationIncome;
        LastYearOperationExpense = totals.OperationExpense;
    }

    /// <summary>
    /// This checks only that StatusId equals 2, and does not look at DateClosed or CloseReasonId.
    /// </summary>
    public bool IsClosed() => StatusId == 2;
    #endregion

    string IAuditableEntity.Name => nameof(Farm);
    int? IAuditableEntity.AccountId => AccountId;
    int? IAuditableEntity.FarmId => Id;
    /// <summary>
    /// EntityName combines InternalId and ShortName for audit display.
    /// </summary>
    string IAuditableEntity.EntityName => $"{InternalId} {ShortName}";
    int? IAuditableEntity.GLAccountId { get; }
    IDictionary<string, object?> IAuditableEntity.GetDetails() => this.GetPrimitiveProperties();
    public ICollection<string>? AdditionalTrackedProperties { get; } = default!;
}
