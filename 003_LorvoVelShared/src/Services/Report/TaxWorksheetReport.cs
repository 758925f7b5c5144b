/*
 * Worksheet request filled through initializers: AccountId is always sent, while farm, owner and
 * both dates may stay null.
 */
namespace LorvoVel.Shared.Services.Report;

public class TaxWorksheetReport : ReportBase
{
    public  int AccountId { get; set; }
    public int? FarmId { get; set; }
    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }
    public int? OwnerId { get; set; }
}
