/*
 * Shows the report's selection criteria on an authorized page. It initializes the injected view
 * model, re-renders whenever that view model raises PropertyChanged, and passes department
 * drop-down changes to a shared helper. Warning 1591 (missing XML docs) is turned off here.
 */
#pragma warning disable 1591

namespace LorvoVel.BlazorWasm.Features.Reports
{
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Components;
    using Blazored.FluentValidation;
    using LorvoVel.BlazorWasm.Features.Reports.ViewModels;
    using Telerik.Blazor.Components;
    using Telerik.Blazor;
    using LorvoVel.Shared.Dtos;
    using LorvoVel.BlazorWasm.Shared;
    using System.ComponentModel;
    using Microsoft.AspNetCore.Authorization;
    using LorvoVel.Shared.Dtos.User;

    [Authorize(Policy = "CydeNexUser")]
    public partial class PendingGrainSalesReportSelectionCriteria : ComponentBase
    {
        [Inject]
        private PendingGrainSalesReportSelectionCriteriaViewModel ViewModel { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await ViewModel.InitializeAsync();

            // Subscribing after InitializeAsync means changes raised during initialization don't
            // reach this handler.
            ViewModel.PropertyChanged += (object _, PropertyChangedEventArgs _) =>
            {
                // This forces a re-render for view model updates that happen outside the
                // component's own events.
                this.StateHasChanged();
            };

            await base.OnInitializedAsync();
        }

        private void OnDepartmentDropDownChange(object valueId)
        {
            // nameof keeps the property names passed to the helper in step with the view model
            // when its members are renamed.
            DropDownDisableHelper.OnDropDownChange(this.ViewModel, valueId, nameof(PendingGrainSalesReportSelectionCriteriaViewModel.DepartmentId), nameof(PendingGrainSalesReportSelectionCriteriaViewModel.Departments));
        }
    }
}
