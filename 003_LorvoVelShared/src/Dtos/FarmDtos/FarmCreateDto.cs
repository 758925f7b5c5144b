/*
 * Creation shape of a farm: names, location, acres and value, manager, class and features,
 * lease and opening data, flags and limits, and the account it belongs to.
 */
namespace LorvoVel.Shared.Dtos.FarmDtos;

/// <summary>
/// Unlike the account records, this creation shape has no base class. AccountId names the account
/// that the new farm is created under.
/// </summary>
public class FarmCreateDto
{
    public int AccountId { get; set; }
    public string FarmName { get; set; }
    public string ShortName { get; set; }
    public string County { get; set; }
    public int? StateId { get; set; }
    public decimal? TotalAcres { get; set; }
    public decimal? TillableAcres { get; set; }
    /// <summary>
    /// StatusId, TotalValueDate and DateOpened are not nullable. An omitted value binds as 0 or
    /// DateTime.MinValue, not null, so a missing date or status slips through unless it is checked.
    /// </summary>
    public int StatusId { get; set; }
    public decimal? TotalValue { get; set; }
    public DateTime TotalValueDate { get; set; }
    public decimal? EstimatedAnnualFee { get; set; }
    public string AscsNumber { get; set; }
    public int? FarmManagerId { get; set; }
    public int? FarmClassId { get; set; }
    /// <summary>
    /// This starts as an empty list of ints, so a request without features binds as empty rather
    /// than null.
    /// </summary>
    public List<int> FarmFeatures { get; set; } = new List<int>();
    public DateTime? LeaseRenewalDate { get; set; }
    public DateTime? LeaseExpirationDate { get; set; }
    public DateTime DateOpened { get; set; }
    public int? OpenReasonId { get; set; }
    public DateTime? DateClosed { get; set; }
    public int? CloseReasonId { get; set; }
    /// <summary>
    /// These three land flags are nullable bools, so "not given" stays distinct from false.
    /// </summary>
    public bool? ComplianceFlag { get; set; }
    public bool? HighlyErodibleLand { get; set; }
    public bool? WetLand { get; set; }
    public string GrainMarketInstructions { get; set; }
    public string Notes { get; set; }
    public decimal? CapitalExpenditureLimit { get; set; }
    public decimal? RepairExpenditure { get; set; }
}
