/*
 * Account aggregate root: the managed account a department keeps for its owners, with its names,
 * officer, type and status, opening and closing details, authorizations, money market settings,
 * limits and fees. Create and Update take the account record from the client and raise
 * AccountCreatedEvent or AccountUpdatedEvent.
 */
using LorvoVel.Domain.Entities.Base;
using LorvoVel.Domain.Entities.Farms;
using LorvoVel.Domain.Entities.Lookups;
using LorvoVel.Domain.Entities.Org;
using LorvoVel.Domain.Entities.Users;
using LorvoVel.Domain.Events.Accounts;
using LorvoVel.Domain.Extensions;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Extensions;

namespace LorvoVel.Domain.Entities.Accounts;

public class Account : DepartmentEntityBase, IHasInternalId, IAuditableEntity
{
    private Account() { } // EF

    private readonly ICollection<Farm> _farms = new HashSet<Farm>();

    public string AccountName { get; private set; }
    public string ShortName { get; private set; }
    public string Name2 { get; private set; }
    public string Name3 { get; private set; }
    public string Name4 { get; private set; }

    public int? AccountOfficerId { get; private set; }
    public User AccountOfficer { get; private set; }

    public int? AccountTypeId { get; private set; }
    public AccountType AccountType { get; private set; }

    public string TrustOfficer { get; private set; }
    public int? TaxYearEndMonth { get; private set; }

    public DateTimeOffset? OpenDate { get; private set; }
    public DateTimeOffset? ClosedDate { get; private set; }
    public DateTimeOffset? ManagementAgreementDate { get; private set; }

    public int? AccountOpenReasonId { get; private set; }
    public OpenReason AccountOpenReason { get; private set; }

    public int? CloseReasonId { get; private set; }
    public CloseReason CloseReason { get; private set; }

    public int? StatusId { get; private set; }
    public AccountStatus AccountStatus { get; private set; }

    public bool IsInsuranceAuthorized { get; private set; }
    public bool IsDiscMarketAuthorized { get; private set; }
    public bool IsSeparateCash { get; private set; }
    public bool IsTwoSignsRequired { get; private set; }
    public bool IsMaterialParticipation { get; private set; }
    public bool IsEnhancedGrainMarket { get; private set; }

    public int? MoneyMarketSecurityId { get; private set; }
    public decimal MoneyMarketLimit { get; private set; }
    public decimal? MoneyMarketIncrement { get; private set; }

    public int? InvestmentPowerTypeId { get; private set; }
    public InvestmentPower InvestmentPower { get; private set; }

    public decimal? CapitalExpenditureLimit { get; private set; }
    public decimal? RepairExpenditureLimit { get; private set; }
    public decimal? MinimumFee { get; private set; }
    public decimal? MaximumFee { get; private set; }
    public decimal? QuarterlyFee { get; private set; }
    public decimal? EstimatedAnnualFee { get; private set; }
    public bool IsFeeAutomatic { get; private set; }

    public string Notes { get; private set; }
    public int? InventoryStatementId { get; private set; }

    public IReadOnlyCollection<Farm> Farms => _farms.ToList().AsReadOnly();

    /// <summary>
    /// A new account with no status given starts Open. The event is raised before saving, so its
    /// Id is still 0 when the event is created.
    /// </summary>
    public static Account Create(AccountCreateDto dto)
    {
        var account = new Account();
        account.Apply(dto);
        account.StatusId ??= AccountStatus.Open.Id;
        account.DomainEvents.Add(new AccountCreatedEvent(account));
        return account;
    }

    /// <summary>
    /// The snapshot is taken before any field changes, so AccountUpdatedEvent can compare the old
    /// state with the new. The id of the record is not read; the caller has already loaded this
    /// account by it.
    /// </summary>
    public void Update(AccountInDto dto)
    {
        var original = this.Clone();
        Apply(dto);
        DomainEvents.Add(new AccountUpdatedEvent(this, original));
    }

    /// <summary>
    /// Only ids are set; navigations are left for the persistence layer to load.
    /// </summary>
    private void Apply(AccountBaseDto dto)
    {
        if (dto.DepartmentId.HasValue) SetDepartmentId(dto.DepartmentId);
        AccountName = dto.AccountName;
        ShortName = dto.ShortName;
        Name2 = dto.Name2;
        Name3 = dto.Name3;
        Name4 = dto.Name4;
        AccountOfficerId = dto.AccountOfficerId;
        AccountTypeId = dto.AccountTypeId;
        TrustOfficer = dto.TrustOfficer;
        TaxYearEndMonth = dto.TaxYearEndMonth;
        OpenDate = dto.OpenDate;
        ClosedDate = dto.ClosedDate;
        ManagementAgreementDate = dto.ManagementAgreementDate;
        AccountOpenReasonId = dto.AccountOpenReasonId;
        CloseReasonId = dto.CloseReasonId;
        StatusId = dto.StatusId ?? StatusId;
        IsInsuranceAuthorized = dto.IsInsuranceAuthorized;
        IsDiscMarketAuthorized = dto.IsDiscMarketAuthorized;
        IsSeparateCash = dto.IsSeparateCash;
        IsTwoSignsRequired = dto.IsTwoSignsRequired;
        IsMaterialParticipation = dto.IsMaterialParticipation;
        IsEnhancedGrainMarket = dto.IsEnhancedGrainMarket;
        MoneyMarketSecurityId = dto.MoneyMarketSecurityId;
        MoneyMarketLimit = dto.MoneyMarketLimit;
        MoneyMarketIncrement = dto.MoneyMarketIncrement;
        InvestmentPowerTypeId = dto.InvestmentPowerTypeId;
        CapitalExpenditureLimit = dto.CapitalExpenditureLimit;
        RepairExpenditureLimit = dto.RepairExpenditureLimit;
        MinimumFee = dto.MinimumFee;
        MaximumFee = dto.MaximumFee;
        QuarterlyFee = dto.QuarterlyFee;
        EstimatedAnnualFee = dto.EstimatedAnnualFee;
        IsFeeAutomatic = dto.IsFeeAutomatic;
        Notes = dto.Notes;
        InventoryStatementId = dto.InventoryStatementId;
    }

    string IAuditableEntity.Name => nameof(Account);
    int? IAuditableEntity.AccountId => Id;
    int? IAuditableEntity.FarmId => null;
    int? IAuditableEntity.GLAccountId => null;
    /// <summary>
    /// The audit label is "InternalId ShortName", as on the farm.
    /// </summary>
    string IAuditableEntity.EntityName => $"{InternalId} {ShortName}";
    IDictionary<string, object> IAuditableEntity.GetDetails() => this.GetPrimitiveProperties();
    public ICollection<string> AdditionalTrackedProperties { get; } = null;
}
