/*
 * Blazor code-behind for a report selection page limited to the "CydeNexUser" policy: it
 * initializes the injected view model, re-renders on any view-model property change, and passes
 * department drop-down changes to a shared helper.
 */
using Blazored.FluentValidation;
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.SecurityDtos;
using LorvoVel.Shared.Dtos.User;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Reports;

[Authorize(Policy = "CydeNexUser")]
public partial class GrainSaleNoticeReportSelectionCriteria
{
    [Inject]
    GrainSaleNoticeReportSelectionCriteriaViewModel ViewModel { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await ViewModel.InitializeAsync();
        // Attached after InitializeAsync, so changes made during initialization are shown by the
        // render that follows OnInitializedAsync.
        ViewModel.PropertyChanged += (_, _) => StateHasChanged();
        await base.OnInitializedAsync();
    }

    private void OnDepartmentDropDownChange(Object valueId)
    {
         // The helper receives the target property names as strings.
         DropDownDisableHelper.OnDropDownChange<GrainSaleNoticeReportSelectionCriteriaViewModel>(ViewModel, valueId, "DepartmentId", "Departments");
    }

}
