/*
 * Request filled through initializers; AccountId defaults to 0, and both dates stay null if unset.
 */
namespace LorvoVel.Shared.Services.Report;

public class ScheduleOfAssetsAndLiabilitiesReport : ReportBase
{
    public int AccountId { get; set; }
    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }
}
