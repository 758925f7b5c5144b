/*
 * Code-behind for the cash balance report's selection criteria form, gated by an authorization
 * policy; it loads its view model first, then rerenders on each PropertyChanged, and routes
 * department drop-down changes through a shared helper.
 */
using Blazored.FluentValidation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;
using LorvoVel.BlazorWasm.Shared;

namespace LorvoVel.BlazorWasm.Features.Reports;

[Authorize(Policy = "CydeNexUser")]
public partial class CashBalanceReportSelectionCriteria : ComponentBase
{
    [Inject] 
    private CashBalanceSelectionCriteriaViewModel ViewModel { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await ViewModel.InitializeAsync();

        // StateHasChanged is needed because view model changes happen outside Blazor's own event
        // handling, which would not otherwise trigger a render.
        ViewModel.PropertyChanged += (_, _)=>
        {
            StateHasChanged();
        };

        await base.OnInitializedAsync();
    }
    
    private void OnDepartmentDropDownChange(object valueId)
    {
        // Same call shape as other selection forms, keyed by the view model's property names.
        DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, nameof(ViewModel.DepartmentId),  nameof(ViewModel.Departments));
    }
}
