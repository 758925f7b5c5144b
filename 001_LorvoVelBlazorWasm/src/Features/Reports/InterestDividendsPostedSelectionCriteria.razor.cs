/*
 * Code-behind for the report selection form: it awaits the injected view model's loading, then
 * re-renders whenever that view model raises PropertyChanged.
 */
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace LorvoVel.BlazorWasm.Features.Reports;

[Authorize(Policy = "CydeNexUser")]
public partial class InterestDividendsPostedSelectionCriteria
{
    [Inject] private InterestDividendsPostedSelectionCriteriaViewModel ViewModel { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await ViewModel.InitializeAsync();
        ViewModel.PropertyChanged += (_, _) => StateHasChanged();
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Hands the department choice to the shared helper by property names, so the helper acts on
    /// DepartmentId and the Departments list.
    /// </summary>
    private void OnDepartmentDropDownChange(object valueId) => 
        DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, nameof(ViewModel.DepartmentId), nameof(ViewModel.Departments));
}
