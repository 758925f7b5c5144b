/*
 * Crop-acreage request: an immutable condition with a required CropYear and optional department,
 * officer, account and farm ids, wrapped with the system date and date format and posted by
 * ReportService to total-acres-by-crop.
 */
namespace LorvoVel.Shared.Services.Report;

public class TotalAcresByCropReportCondition
{
    public TotalAcresByCropReportCondition(int? departmentId, int? officerId, int? accountId, int? farmId, int cropYear)
    {
        DepartmentId = departmentId;
        OfficerId = officerId;
        AccountId = accountId;
        FarmId = farmId;
        CropYear = cropYear;
    }

    /// <summary>
    /// These properties are get-only, so once built the condition cannot change, unlike the
    /// settable conditions of the other reports.
    /// </summary>
    public int? DepartmentId { get; }
    public int? OfficerId { get; }
    public int? AccountId { get; }
    public int? FarmId { get; }
    public int CropYear { get; }
}

public class TotalAcresByCropReport : ReportBase
{
    public TotalAcresByCropReportCondition Condition { get; }
    public DateTime SystemDate { get; }
    public string DateFormat { get; }

    public TotalAcresByCropReport(TotalAcresByCropReportCondition condition, DateTime systemDate, string dateFormat)
    {
        Condition = condition;
        SystemDate = systemDate;
        DateFormat = dateFormat;
    }
}
