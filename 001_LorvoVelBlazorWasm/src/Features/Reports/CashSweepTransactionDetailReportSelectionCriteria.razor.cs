/*
 * Backs a report selection-criteria component gated by the CydeNexUser policy: it awaits the
 * injected view model's initialization, then re-renders on each PropertyChanged event, and hands
 * department drop-down changes to a shared helper.
 */
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Telerik.Blazor.Components;
using Telerik.Blazor.Components.Form;

namespace LorvoVel.BlazorWasm.Features.Reports;

[Authorize(Policy = "CydeNexUser")]
public partial class CashSweepTransactionDetailReportSelectionCriteria : ComponentBase
{

    [Inject]
    CashSweepTransactionDetailReportSelectionCriteriaViewModel ViewModel { get; set; } = null!;

    protected override async Task OnInitializedAsync()
    {
        await ViewModel.InitializeAsync();

        // Attached only after InitializeAsync finishes, so changes raised during initialization
        // don't trigger a re-render through this handler.
        ViewModel.PropertyChanged += (_, _) => { StateHasChanged(); };
        await base.OnInitializedAsync();
    }

    private void OnDepartmentDropDownChange(object valueId)
    {
        DropDownDisableHelper.OnDropDownChange<CashSweepTransactionDetailReportSelectionCriteriaViewModel>(ViewModel, valueId, "DepartmentId", "Departments");
    }
}
