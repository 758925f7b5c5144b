/*
 * Backs a report selection page that only authorized users can reach, by handing state to an
 * injected view model and re-rendering whenever that view model reports a property change.
 * Department dropdown changes go to a shared helper.
 */
using Blazored.FluentValidation;
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace LorvoVel.BlazorWasm.Features.Reports;

[Authorize(Policy = "CydeNexUser")]
public partial class IncomeAndExpenseBudgetReportSelectionCriteria : ComponentBase
{
    [Inject] private IncomeAndExpenseBudgetReportSelectionCriteriaViewModel ViewModel { get; set; }

    protected override async Task OnInitializedAsync()
    {
        // Initialization finishes before the change handler is attached, so changes raised during
        // setup do not trigger their own re-renders.
        await ViewModel.InitializeAsync();

        // Cause UI refresh when the view model changes
        ViewModel.PropertyChanged += (_, _) =>
        {
            StateHasChanged();
        };

        await base.OnInitializedAsync();
    }

    /// <summary>
    /// The helper gets property names through nameof, so renaming the view model's properties keeps
    /// these names in step.
    /// </summary>
    private void OnDepartmentDropDownChange(object valueId) 
        => DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, nameof(ViewModel.DepartmentId), nameof(ViewModel.Departments));
}
