/*
 * Holds the code-behind for a report selection page that only users meeting the named policy can
 * open. Startup awaits the injected view model's initialization, then re-renders whenever the view
 * model reports a property change. Department drop-down changes go to a shared helper.
 */
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Reports;

[Authorize(Policy = "CydeNexUser")]
public partial class RealEstateTaxSummarySelectionCriteria
{
    [Inject]
    private RealEstateTaxSummarySelectionCriteriaViewModel ViewModel { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await ViewModel.InitializeAsync();

        // Subscribing after initialization means changes raised during InitializeAsync don't
        // trigger a render.
        ViewModel.PropertyChanged += (_, _) =>
        {
            StateHasChanged();
        };

        await base.OnInitializedAsync();
    }

    private void OnDepartmentDropDownChange(object valueId)
    {
        // Property names are passed through nameof, so renaming DepartmentId or Departments breaks
        // the build instead of silently passing stale strings.
        DropDownDisableHelper.OnDropDownChange<RealEstateTaxSummarySelectionCriteriaViewModel>(ViewModel, valueId, nameof(RealEstateTaxSummarySelectionCriteriaViewModel.DepartmentId),
                                                      nameof(RealEstateTaxSummarySelectionCriteriaViewModel.Departments));
    }
}
