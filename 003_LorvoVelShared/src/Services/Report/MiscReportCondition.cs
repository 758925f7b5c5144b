/*
 * Immutable filter with optional department, officer, account and farm ids, a date range and a
 * summary flag.
 */
namespace LorvoVel.Shared.Services.Report;

public class MiscReportCondition
{
    public MiscReportCondition(int? departmentId, int? officerId, int? accountId, int? farmId, DateTime? startDate, DateTime? endDate,
        bool isSummary)
    {
        DepartmentId = departmentId;
        OfficerId = officerId;
        AccountId = accountId;
        FarmId = farmId;
        // Missing dates default to year to date: with both null, the start is January 1 of
        // DateTime.Today's year and the end is DateTime.Today.
        StartDate = startDate ?? new DateTime(DateTime.Today.Year, 1, 1);
        EndDate = endDate ?? DateTime.Today;
        IsSummary = isSummary;
    }

    public int? DepartmentId { get; }
    public int? OfficerId { get; }
    public int? AccountId { get; }
    public int? FarmId { get; }
    public DateTime StartDate { get; }
    public DateTime EndDate { get; }
    public bool IsSummary { get; }
}
