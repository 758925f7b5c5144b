/*
 * Code-behind for the fee report form: it awaits the view model's initialization, then re-renders
 * the component whenever the view model raises PropertyChanged, and hands department drop-down
 * changes to a shared helper.
 */
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace LorvoVel.BlazorWasm.Features.Reports
{
    [Authorize(Policy = "CydeNexUser")]
    public partial class FeesByAccountReportSelectionCriteria
    {
        [Inject] private FeesByAccountReportSelectionCriteriaViewModel ViewModel { get; set; } = default!;

        protected override async Task OnInitializedAsync()
        {
            await ViewModel.InitializeAsync();
            ViewModel.PropertyChanged += (_, _) => StateHasChanged();

            await base.OnInitializedAsync();
        }
        
        private void OnDepartmentDropDownChange(object valueId)
        {
            // The strings name the view model properties that the department drop-down binds to.
            DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, "DepartmentId", "Departments");
        }
    }
}
