/*
 * Razor code-behind that initializes an injected view model, then re-renders the component
 * whenever that view model raises PropertyChanged. Department dropdown changes go to a shared
 * helper along with the view model and the names of its DepartmentId and Departments properties.
 */
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace LorvoVel.BlazorWasm.Features.Reports;

[Authorize(Policy="CydeNexUser")]
public partial class InvestmentReturnsAnalysisReportSelectionCriteria
{
    [Inject] private InvestmentReturnsAnalysisReportSelectionCriteriaViewModel ViewModel { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await ViewModel.InitializeAsync();

        // Subscribed only after InitializeAsync, so changes raised during initialization rely on
        // the render that follows OnInitializedAsync.
        ViewModel.PropertyChanged += (_, _) => StateHasChanged();

        await base.OnInitializedAsync();
    }

    /// <summary>
    /// nameof keeps these property-name strings in step with the view model if its properties are
    /// renamed.
    /// </summary>
    private void OnDepartmentDropDownChange(object valueId) => 
        LorvoVel.BlazorWasm.Shared.DropDownDisableHelper.OnDropDownChange<
            LorvoVel.BlazorWasm.Features.Reports.ViewModels.InvestmentReturnsAnalysisReportSelectionCriteriaViewModel>(ViewModel, 
            valueId, nameof(ViewModel.DepartmentId), nameof(ViewModel.Departments));
}
