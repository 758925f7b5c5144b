/*
 * One entry of the audit log: who changed which record how and when.
 */
namespace LorvoVel.Shared.Dtos.Admin;

public class AuditLogDto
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
    public string AuditType { get; set; }
    public AuditLogAccountDto Account { get; set; }
    public AuditLogFarmDto Farm { get; set; }
    public List<LogDetailsItem> Details { get; set; } = new();
}
