/*
 * Initializes the injected view model on startup, then re-renders the component whenever the view
 * model raises PropertyChanged. Department drop-down changes go to a shared helper along with the
 * names of the view model's department id and department list properties.
 */
using Blazored.FluentValidation;
using LorvoVel.BlazorWasm.Features.Components;
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.User;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace LorvoVel.BlazorWasm.Features.Reports;

[Authorize(Policy = "CydeNexUser")]
public partial class AccountsFarmsReportSelectionCriteria
{
    [Inject] private AccountsFarmsReportSelectionCriteriaViewModel ViewModel { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await ViewModel.InitializeAsync();
        // Subscribed only after InitializeAsync finishes, so property changes raised during
        // initialization don't reach this handler.
        ViewModel.PropertyChanged += (_, _) => { StateHasChanged(); };
        await base.OnInitializedAsync();
    }

    private void OnDepartmentDropDownChange(object valueId)
    {
        // nameof keeps these property names in step with the view model if they are renamed.
        DropDownDisableHelper.OnDropDownChange<AccountsFarmsReportSelectionCriteriaViewModel>
            (ViewModel, valueId, nameof(ViewModel.DepartmentId), nameof(ViewModel.Departments));
    }
}
