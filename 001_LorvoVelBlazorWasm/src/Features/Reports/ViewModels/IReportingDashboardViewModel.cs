/*
 * What a report's selection criteria view model needs from the dashboard that shows it: the chosen
 * report, closing the criteria window and resizing it.
 */
namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels;

public interface IReportingDashboardViewModel
{
    ReportSelectionCriteriaType? SelectedReportSelectionCriteriaType { get; set; }

    void Cancel();

    void SetHeight(string cssValue);
}
