/*
 * Output shape of a farm: its fields with its internal number and the looked-up records.
 */
using LorvoVel.Shared.Dtos.FarmOperator;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Dtos.AccountDtos;

namespace LorvoVel.Shared.Dtos.FarmDtos;

public class FarmOutDto
{
    public int Id { get; set; }
    public string InternalId { get; set; }
    public string FarmName { get; set; }
    public string ShortName { get; set; }
    /// <summary>
    /// Built on every read from ShortName and InternalId and never stored, so it has no setter;
    /// ShortName "North" with InternalId "F12" gives "North (F12)", and a null part shows as empty
    /// text, as in "North ()".
    /// </summary>
    public string ShortNameWithInternalId => $"{ShortName} ({InternalId})";
    public int AccountId { get; set; }
    public AccountOutDto Account { get; set; }
    public FarmOperatorOutDto PrimaryOperator { get; set; }
    public string County { get; set; }
    public LookupDto State { get; set; }
    public decimal TotalAcres { get; set; }
    public decimal TillableAcres { get; set; }
    public decimal ValuePerAcre { get; set; }
    public LookupDto Status { get; set; }
    /// <summary>
    /// Stored as set, not worked out here from TotalAcres and ValuePerAcre.
    /// </summary>
    public decimal TotalValue { get; set; }
    public DateTime TotalValueDate { get; set; }
    public decimal? EstimatedAnnualFee { get; set; }
    public string AscsNumber { get; set; }
    public UserOutDto FarmManager { get; set; }
    public LookupDto FarmClass { get; set; }
    /// <summary>
    /// Starts as an empty list, so a new instance can be read or added to without a null check.
    /// </summary>
    public ICollection<LookupDto> FarmFeatures { get; set; } = new List<LookupDto>();
    public DateTime? LeaseRenewalDate { get; set; }
    public DateTime? LeaseExpirationDate { get; set; }
    public DateTime DateOpened { get; set; }
    public LookupDto OpenReason { get; set; }
    public DateTime? DateClosed { get; set; }
    public LookupDto CloseReason { get; set; }
    public bool? ComplianceFlag { get; set; }
    public bool? HighlyErodibleLand { get; set; }
    public bool? WetLand { get; set; }
    public string GrainMarketInstructions { get; set; }
    public string Notes { get; set; }
    public decimal? CapitalExpenditureLimit { get; set; }
    public decimal? RepairExpenditure { get; set; }
    /// <summary>
    /// A flag of its own, not derived here from PrimaryOperator or FarmOperators, so whoever fills
    /// the object sets both.
    /// </summary>
    public bool HasPrimaryOperator { get; set; }
    /// <summary>
    /// Starts empty like FarmFeatures.
    /// </summary>
    public ICollection<FarmOperatorOutDto> FarmOperators { get; set; } = new List<FarmOperatorOutDto>();
}
