/*
 * One entry of the OFAC check log: the named party checked, pass or fail, who and when.
 */
namespace LorvoVel.Shared.Dtos.Admin;

public class OfacAuditLogDto
{
    public int Id { get; set; }
    public DateTime AuditDate { get; set; }
    /// <summary>The audit date in local time as the grid shows it, for exports.</summary>
    public string FormattedAuditDate => AuditDate.ToLocalTime().ToString("MM/dd/yyyy HH:mm:ss");
    public string UserEmail { get; set; }
    public string Operation { get; set; }
    public string ObjectType { get; set; }
    public string EntityName { get; set; }
    public string EntityIdString { get; set; }
    public string NamedPartyShortName { get; set; }
    public string PassFail { get; set; }
    public string AuditType { get; set; }
    public List<LogDetailsItem> Details { get; set; } = new();
}
