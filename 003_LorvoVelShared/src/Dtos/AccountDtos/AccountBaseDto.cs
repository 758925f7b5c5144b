/*
 * Fields an account record shares in every shape: names, department and officer, dates, flags,
 * money market settings, limits and fees.
 */
namespace LorvoVel.Shared.Dtos.AccountDtos;

/// <summary>
/// This is the base of AccountCreateDto, AccountInDto and AccountOutDto, so a property added here
/// appears in all three. Every id property is a nullable int, so an id missing from the JSON binds
/// as null rather than 0.
/// </summary>
public abstract class AccountBaseDto
{
    public int? DepartmentId { get; set; }
    public string AccountName { get; set; }
    public string ShortName { get; set; }
    public string Name2 { get; set; }
    public string Name3 { get; set; }
    public string Name4 { get; set; }
    public int? AccountOfficerId { get; set; }
    public int? AccountTypeId { get; set; }
    public string TrustOfficer { get; set; }
    /// <summary>
    /// This is a month number. Given this value, AccountTaxYearStart treats null as December and
    /// starts the year in month (value % 12) + 1. For example, 12 gives a January start and 6 gives
    /// a July start.
    /// </summary>
    public int? TaxYearEndMonth { get; set; }
    /// <summary>
    /// AccountTaxYearStart starts an account's first tax year on the open date when that date falls
    /// after the computed year start.
    /// </summary>
    public DateTimeOffset? OpenDate { get; set; }
    public DateTimeOffset? ClosedDate { get; set; }
    public DateTimeOffset? ManagementAgreementDate { get; set; }
    public int? AccountOpenReasonId { get; set; }
    public int? CloseReasonId { get; set; }
    public int? StatusId { get; set; }
    public bool IsInsuranceAuthorized { get; set; }
    public bool IsDiscMarketAuthorized { get; set; }
    public bool IsSeparateCash { get; set; }
    public bool IsTwoSignsRequired { get; set; }
    public bool IsMaterialParticipation { get; set; }
    public bool IsEnhancedGrainMarket { get; set; }
    public int? MoneyMarketSecurityId { get; set; }
    /// <summary>
    /// This is the only money amount here that is not nullable, so an omitted value binds as 0 and
    /// not null.
    /// </summary>
    public decimal MoneyMarketLimit { get; set; }
    public decimal? MoneyMarketIncrement { get; set; }
    public int? InvestmentPowerTypeId { get; set; }
    public decimal? CapitalExpenditureLimit { get; set; }
    public decimal? RepairExpenditureLimit { get; set; }
    public decimal? MinimumFee { get; set; }
    public decimal? MaximumFee { get; set; }
    public decimal? QuarterlyFee { get; set; }
    public decimal? EstimatedAnnualFee { get; set; }
    public bool IsFeeAutomatic { get; set; }
    public string Notes { get; set; }
    public int? InventoryStatementId { get; set; }
}
