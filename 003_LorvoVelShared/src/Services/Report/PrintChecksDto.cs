/*
 * Body for ReportService.PrintChecks: the check numbers to print, null until set.
 */
namespace LorvoVel.Shared.Services.Report;

public class PrintChecksDto
{
    public int[] CheckNumbers { get; set; }
}
