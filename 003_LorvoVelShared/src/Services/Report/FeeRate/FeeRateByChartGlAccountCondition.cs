/*
 * Filter for the GlAccountId fee-rate-by-chart report; the department array can be replaced after
 * construction, but the account id cannot.
 */
namespace LorvoVel.Shared.Services.Report.FeeRate;

public class FeeRateByChartGlAccountCondition
{
    public FeeRateByChartGlAccountCondition(ReportDepartment[] departments, int glAccountId)
    {
        Departments = departments;
        GlAccountId = glAccountId;
    }

    public ReportDepartment[] Departments { get; set; }
    public int GlAccountId { get;  }
}
