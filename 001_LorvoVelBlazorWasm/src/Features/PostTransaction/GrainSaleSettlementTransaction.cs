/*
 * Hosts a two-step grain sale settlement flow. It renders exactly one step component, chosen by
 * the shared view model's Step value, and passes that view model and the close callback down to
 * it. On initialization it gives the view model its own StateHasChanged and OnClose, so the view
 * model can request a re-render of this host or close the flow.
 */
using LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using LorvoVel.Shared;

namespace LorvoVel.BlazorWasm.Features.PostTransaction
{
    /// <summary>
    /// Grain Sale Settlement Transaction
    /// </summary>
    public class GrainSaleSettlementTransaction : ComponentBase
    {
        #region Lifecycle Methods

        /// <inheritdoc />
        protected override void OnInitialized()
        {
            // The view model holds this host's StateHasChanged; since rendering reads
            // ViewModel.Step, a change of step becomes visible only after such a re-render.
            // ViewModel must be set before initialization, or this line throws.
            ViewModel.StateHasChanged = StateHasChanged;
            ViewModel.OnClose = OnClose;
            base.OnInitialized();
        }

        #endregion

        #region Rendering

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // These are two independent checks; if Step matches neither value, only the empty div
            // is rendered.
            if (ViewModel.Step == GrainSaleSettlementTransactionStep.Step1)
            {
                builder.OpenComponent<GrainSaleSettlementTransactionStep1>(1);
                builder.AddAttribute(2, "ViewModel", ViewModel);
                builder.AddAttribute(3, "OnClose", OnClose);
                builder.CloseComponent();
            }
            if (ViewModel.Step == GrainSaleSettlementTransactionStep.Step2)
            {
                // Sequence numbers 4 to 6 differ from those of step one, so the renderer treats
                // the two steps as distinct components rather than updating one in place.
                builder.OpenComponent<GrainSaleSettlementTransactionStep2>(4);
                builder.AddAttribute(5, "ViewModel", ViewModel);
                builder.AddAttribute(6, "OnClose", OnClose);
                builder.CloseComponent();
            }
            builder.CloseElement();
        }

        #endregion

        #region Parameters

        /// <summary>
        /// View Model
        /// </summary>
        [Parameter] public GrainSaleSettlementTransactionViewModel ViewModel { get; set; }

        /// <summary>
        /// On Close
        /// </summary>
        [Parameter][EditorRequired] public Action OnClose { get; set; }
        #endregion
    }
}
