/*
 * Wires step 2 of a grain sale settlement to its shared view model and opens the sales commitments
 * modal. On initialization the view model receives this component's re-render method and the
 * parent's close action, so view model code can refresh the UI and end the flow.
 */
namespace LorvoVel.BlazorWasm.Features.PostTransaction
{
    using LorvoVel.BlazorWasm.Features.Components.SalesCommitment;
    using LorvoVel.BlazorWasm.Features.PostTransaction.Components;
    using LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels;
    using LorvoVel.BlazorWasm.Shared;
    using Microsoft.AspNetCore.Components;

    public partial class GrainSaleSettlementTransactionStep2
    {
        private AdjustSalesCommitmentsModal AdjustSalesCommitmentsModal { get; set; } = default!;

        [Parameter]
        public GrainSaleSettlementTransactionViewModel ViewModel { get; set; } = default!;

        [Parameter, EditorRequired]
        public Action OnClose { get; set; } = default!;

        protected override void OnInitialized()
        {
            ViewModel.StateHasChanged = StateHasChanged;
            ViewModel.OnClose = OnClose;
            base.OnInitialized();
        }

        private async Task OnSalesCommitmentsClicked()
        {
            // Only SecurityId and FarmId are checked; AccountId is passed as it stands.
            if (ViewModel.SecurityId is int
                && ViewModel.FarmId is int)
            {
                AdjustSalesCommitmentsModal
                    .Show(
                        ViewModel.SecurityId,
                        ViewModel.FarmId,
                        ViewModel.AccountId,
                        async () => await ViewModel.CommitmentsEditedCallback());
            }
            else
            {
                // Without both ids the modal still opens, with no ids and no edit callback.
                AdjustSalesCommitmentsModal.Show(null, null, null, null);
            }
        }
    }
}
