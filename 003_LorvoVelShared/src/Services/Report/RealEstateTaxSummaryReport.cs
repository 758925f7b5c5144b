/*
 * Request for the real estate tax summary: its condition has the same six fields as the detail
 * request's, and only the type and the real-estate-tax-summary path posted by
 * GetRealEstateTaxSummary tell the two apart.
 */
namespace LorvoVel.Shared.Services.Report;

public class RealEstateTaxSummaryReportCondition
{
    public RealEstateTaxSummaryReportCondition(int departmentId, int? officerId, int? countyId, int? taxYear,
        DateTime? dueDate, bool sortByAccountOfficer)
    {
        DepartmentId = departmentId;
        OfficerId = officerId;
        CountyId = countyId;
        TaxYear = taxYear;
        DueDate = dueDate;
        SortByAccountOfficer = sortByAccountOfficer;
    }

    public int DepartmentId { get; set; }
    public int? OfficerId { get; set; }
    public int? CountyId { get; set; }
    public int? TaxYear { get; set; }
    public DateTime? DueDate { get; set; }
    public bool SortByAccountOfficer { get; set; }
}

public class RealEstateTaxSummaryReport : ReportBase
{
    /// <summary>
    /// The reference is get-only, yet the condition keeps public setters, so its filters can still
    /// change before the report is sent.
    /// </summary>
    public RealEstateTaxSummaryReportCondition Condition { get; }
    public DateTime SystemDate { get; }
    public string DateFormat { get; }

    public RealEstateTaxSummaryReport(RealEstateTaxSummaryReportCondition condition, DateTime systemDate, string dateFormat)
    {
        Condition = condition;
        SystemDate = systemDate;
        DateFormat = dateFormat;
    }
}
