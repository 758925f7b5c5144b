/*
 * Razor page code-behind, gated by an authorization policy, that initializes its injected view
 * model, re-renders on any view model property change, and forwards department dropdown changes to
 * a shared helper.
 */
using LorvoVel.BlazorWasm.Authorization;
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace LorvoVel.BlazorWasm.Features.Reports;

[Authorize(Policy = Policies.CydeNexUser)]
public partial class TaxWorksheetReportSelectionCriteria
{
    [Inject] private TaxWorksheetReportSelectionCriteriaViewModel ViewModel { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await ViewModel.InitializeAsync();

        // Subscribed only after InitializeAsync finishes.
        ViewModel.PropertyChanged += (_, _) => StateHasChanged();

        await base.OnInitializedAsync();
    }

    /// <summary>
    /// nameof keeps the property names passed to the helper in step with renames.
    /// </summary>
    void OnDepartmentDropDownChange(object valueId)
    {
        DropDownDisableHelper.OnDropDownChange(
            ViewModel,
            valueId,
            nameof(ViewModel.DepartmentId),
            nameof(ViewModel.Departments)
        );
    }
}
