/*
 * Filter of report departments, an optional officer and a by-officer switch.
 */
namespace LorvoVel.Shared.Services.Report;

public class CashBalanceReportCondition
{
    public ReportDepartment[] Departments { get; }
    public int? OfficerId { get; }
    /// <summary>
    /// The only constructor overwrites ByOfficer with its argument, so the true initializer is not
    /// what callers end up with.
    /// </summary>
    public bool ByOfficer { get; set; } = true;

    public CashBalanceReportCondition(ReportDepartment[] departments, int? officerId, bool byOfficer)
    {
        Departments = departments;
        OfficerId = officerId;
        ByOfficer = byOfficer;
    }
}
