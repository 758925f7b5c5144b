/*
 * Loads the injected view model when the page starts, re-renders the page whenever the view model
 * raises PropertyChanged, and passes department drop-down changes to a shared helper.
 */
#pragma warning disable 1591

namespace LorvoVel.BlazorWasm.Features.Reports
{
    #region

    using System.Threading.Tasks;
    using BlazorWasm.Shared;
    using LorvoVel.BlazorWasm.Features.Reports.ViewModels;
    using global::LorvoVel.BlazorWasm.Features.Components;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;

    #endregion

    [Authorize(Policy = "CydeNexUser")]
    public partial class MailerSheetSelectionCriteria
    {
        [Inject] private MailerSheetSelectionCriteriaViewModel ViewModel { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await this.ViewModel.InitializeAsync();
            // Subscribing only after InitializeAsync means property changes raised during loading
            // do not trigger this handler.
            this.ViewModel.PropertyChanged += (_, _) => { this.StateHasChanged(); };
            await base.OnInitializedAsync();
        }

        private void OnDepartmentDropDownChange(object valueId)
        {
            // nameof keeps the property names passed to the helper in step with any renaming.
            DropDownDisableHelper.OnDropDownChange(this.ViewModel, valueId, nameof(this.ViewModel.DepartmentId),
                nameof(this.ViewModel.Departments));
        }
    }
}
