/*
 * Filter for ad hoc reports: department, optional officer, account and farm, a date range
 * defaulted when missing, and the chosen report types and recipient party ids.
 */
namespace LorvoVel.Shared.Services.Report;

public class AdHocReportCondition
{
    /// <summary>
    /// The constructor replaces both new() lists with its arguments, so these properties hold the
    /// caller's own list references.
    /// </summary>
    public List<AdHocReportTypes> SelectedReportTypes { get; } = new();
    public List<int> RecipientPartyIds { get; } = new();

    public AdHocReportCondition(int departmentId, int? officerId, int? accountId, int? farmId, DateTime? startDate, DateTime? endDate,
        List<AdHocReportTypes> selectedReportTypes, List<int> recipientPartyIds)
    {
        DepartmentId = departmentId;
        OfficerId = officerId;
        AccountId = accountId;
        FarmId = farmId;
        // A null start becomes the first day of 1900 and a null end becomes DateTime.Today at
        // midnight, so missing bounds widen the range.
        StartDate = startDate ?? new DateTime(1900, 01, 01);
        EndDate = endDate ?? DateTime.Today;
        SelectedReportTypes = selectedReportTypes;
        RecipientPartyIds = recipientPartyIds;
    }

    public int DepartmentId { get; }
    public int? OfficerId { get; }
    public int? AccountId { get; }
    public int? FarmId { get; }
    public DateTime StartDate { get; }
    public DateTime EndDate { get; }
}
