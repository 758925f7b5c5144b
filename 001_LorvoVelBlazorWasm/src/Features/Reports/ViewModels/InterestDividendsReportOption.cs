/*
 * Pairs a display text with a true-or-false option value.
 */
namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels;

public class InterestDividendsReportOption
{
    public string Text { get; set; }
    public bool Value { get; set; }
}
