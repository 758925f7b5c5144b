/*
 * Drives the actual cash flow report criteria form for users who meet the authorization policy: it
 * initializes the injected view model, re-renders on its PropertyChanged events, and passes
 * department drop-down changes to a shared helper.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;
using LorvoVel.BlazorWasm.Shared;

namespace LorvoVel.BlazorWasm.Features.Reports;

[Authorize(Policy = "CydeNexUser")]
public partial class ActualCashFlowReportSelectionCriteria : ComponentBase
{
    [Inject] private ActualCashFlowReportSelectionCriteriaViewModel ViewModel { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await ViewModel.InitializeAsync();

        // The handler is attached after initialization completes, so only later view model changes
        // trigger these re-renders.
        ViewModel.PropertyChanged += (_, _) => StateHasChanged();

        await base.OnInitializedAsync();
    }
    
    private void OnDepartmentDropDownChange(object valueId)
    {
        // Using nameof keeps both property names in step if the view model renames them.
        DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, nameof(ActualCashFlowReportSelectionCriteriaViewModel.DepartmentId), nameof(ActualCashFlowReportSelectionCriteriaViewModel.Departments));
    }
}
