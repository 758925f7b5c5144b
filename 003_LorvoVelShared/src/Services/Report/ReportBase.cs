/*
 * Common base for report requests: each gets a run date and time and a ReportsOptions whose format
 * starts as PDF. Subclass constructors that name no base constructor, as all those shown here do,
 * take the date and time from ReportTimeHelper.
 */
using System.Text.Json.Serialization;
using LorvoVel.Shared.Converters;
using LorvoVel.Shared.Utilities;

namespace LorvoVel.Shared.Services.Report;

public class ReportBase
{
    [JsonConverter(typeof(DateOnlyJsonConverter))]
    public DateOnly RunDate { get; init; }
    
    [JsonConverter(typeof(TimeOnlyJsonConverter))]
    public TimeOnly RunTime { get; init;  }

    public ReportsOptions Options { get; set; } = new();

    public ReportBase()
    {
        (RunDate, RunTime) = ReportTimeHelper.GetRunDateTime();
    }

    public ReportBase(DateOnly runDate, TimeOnly runTime)
    {
        RunDate = runDate;
        RunTime = runTime;
    }
}
