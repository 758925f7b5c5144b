/*
 * Output format for a report; the parameterless constructor, used by ReportBase, keeps the "PDF"
 * default.
 */
namespace LorvoVel.Shared.Services.Report;

public class ReportsOptions
{
    public string Format { get; set; } = "PDF";

    public ReportsOptions() { }

    public ReportsOptions(string format)
    {
        Format = format;
    }
}
