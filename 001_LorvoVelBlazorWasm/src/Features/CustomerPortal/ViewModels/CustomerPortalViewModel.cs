/*
 * Builds the customer portal's report menu as one "Statements" group that maps five report titles
 * to actions, each calling Show with its matching criteria type. It overrides the reporting
 * dashboard view model's setup without calling the base version and assigns Data directly.
 */
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;

namespace LorvoVel.BlazorWasm.Features.CustomerPortal.ViewModels;

public class CustomerPortalViewModel : ReportingDashboardViewModel
{
    public override async Task InitializeAsync()
    {
        Data = new Dictionary<string, IDictionary<string, Action>>
        {
            {
                "Statements", new Dictionary<string, Action>
                {
                    { "Cash Statement", () => Show(ReportSelectionCriteriaType.CustomerPortalCashStatement) },
                    { "Transaction Details", () => Show(ReportSelectionCriteriaType.CustomerPortalTransactionDetail) },
                    { "Asset Statement", () => Show(ReportSelectionCriteriaType.CustomerPortalAssetStatement) },
                    { "Grain Inventory", () => Show(ReportSelectionCriteriaType.CustomerPortalGrainInventory) },
                    { "Tax Worksheets", () => Show(ReportSelectionCriteriaType.CustomerPortalTaxWorksheets) }
                }
            }
        };

        // Setup has nothing to wait on, so awaiting a completed task gives the async method its
        // await.
        await Task.CompletedTask;
    }
}
