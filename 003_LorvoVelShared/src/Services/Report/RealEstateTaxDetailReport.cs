/*
 * Request for the real estate tax detail report: a condition of a required department id, optional
 * officer, county, tax year and due date, and a sort flag, wrapped with the system date and date
 * format. ReportService.GetRealEstateTaxDetail posts it to real-estate-tax-detail.
 */
namespace LorvoVel.Shared.Services.Report;

public class RealEstateTaxDetailReportCondition
{
    public RealEstateTaxDetailReportCondition(int departmentId, int? officerId, int? countyId, int? taxYear,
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
    /// <summary>
    /// A plain bool, so it is always sent and is false unless the caller passes true.
    /// </summary>
    public bool SortByAccountOfficer { get; set; }
}

public class RealEstateTaxDetailReport : ReportBase
{
    public RealEstateTaxDetailReportCondition Condition { get; }
    public DateTime SystemDate { get; }
    public string DateFormat { get; }

    public RealEstateTaxDetailReport(RealEstateTaxDetailReportCondition condition, DateTime systemDate, string dateFormat)
    {
        Condition = condition;
        SystemDate = systemDate;
        DateFormat = dateFormat;
    }
}
