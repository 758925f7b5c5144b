/*
 * Initializes an injected view model, then re-renders and revalidates its edit context whenever
 * any view-model property changes, and hands department drop-down changes to a shared helper.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;
using LorvoVel.BlazorWasm.Shared;

namespace LorvoVel.BlazorWasm.Features.Reports;

[Authorize(Policy = "CydeNexUser")]
public partial class AuditLogReportSelectionCriteria
{
    [Inject]
    private AuditLogReportSelectionCriteriaViewModel ViewModel { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await ViewModel.InitializeAsync();

        // Subscribed only after InitializeAsync, so property changes raised during initialization
        // trigger neither rendering nor validation.
        ViewModel.PropertyChanged += (_, _) => StateHasChanged(); 
        ViewModel.PropertyChanged += (_, _) => ViewModel.EditContext.Validate();   
        
        await base.OnInitializedAsync();
    }

    private void OnDepartmentDropDownChange(object valueId) => DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, nameof(ViewModel.DepartmentId), nameof(ViewModel.Departments));
}
