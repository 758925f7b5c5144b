/*
 * The account and the farm an audit log entry belongs to, as the log links them.
 */
namespace LorvoVel.Shared.Dtos.Admin;

public class AuditLogAccountDto
{
    public int AccountId { get; set; }
    public string ShortName { get; set; }
    public string InternalId { get; set; }
}

public class AuditLogFarmDto
{
    public int FarmId { get; set; }
    public string ShortName { get; set; }
    public string InternalId { get; set; }
}
