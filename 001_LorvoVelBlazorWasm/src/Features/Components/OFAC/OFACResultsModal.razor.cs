/*
 * Shows OFAC results from a required view model and gives that view model the component's
 * StateHasChanged so it can ask for a re-render.
 */
using System;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Features.Components.OFAC.ViewModels;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Components.OFAC
{
    public partial class OFACResultsModal : ComponentBase
    {
        [Parameter]
        [EditorRequired]
        public OFACResultsViewModel ViewModel { get; set; }

        private TelerikGrid<OFACResultsItemViewModel> Grid { get; set; }
        private IOFACDetailsModal DetailsModal { get; set; }

        protected override void OnInitialized()
        {
            ViewModel.StateHasChangedAction = StateHasChanged;
        }

        public override Task SetParametersAsync(ParameterView parameters)
        {
            parameters.SetParameterProperties(this);
            if (ViewModel == null)
            {
                throw new InvalidOperationException($"{nameof(OFACResultsModal)} requires a {nameof(ViewModel)} parameter.");
            }

            // The parameters are already applied, so passing an empty set keeps the base from
            // assigning them again while it still runs OnInitialized, which relies on the null
            // check above.
            return base.SetParametersAsync(ParameterView.Empty);
        }

        void ShowDetails(OFACResultsItemViewModel item)
        {
            DetailsModal.Show(item.OFACInfo);
        }
    }
}
