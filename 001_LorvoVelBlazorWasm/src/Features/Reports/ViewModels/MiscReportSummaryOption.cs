/*
 * Pairs display text with the boolean value it selects.
 */
namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
    public class MiscReportSummaryOption
    {
        public string? Text { get; set; }

        public bool Value { get; set; }
    }
}
