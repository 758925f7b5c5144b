/*
 * Drives a Blazor form for adding or editing one interested party, validating an edit context
 * bound to the injected view model before saving through it. Both save actions show a loader,
 * validate, await the view model's save and then notify the parent through OnSave. One closes the
 * form afterwards, and the other resets the view model so the form stays open. A separate
 * add-party modal is shown only after the factory builds a fresh party view model.
 */
using LorvoVel.BlazorWasm.Factories;
using LorvoVel.BlazorWasm.Features.Components;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.InterestedParties; 
using LorvoVel.BlazorWasm.Pages.Parties;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.ViewModels.Parties;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.InterestedPartiesStep
{
    public partial class InterestedPartyAddOrEdit : ComponentBase
    {
        [Inject] ILoaderAccessor _loaderAccessor { get; set; } = null!;
        [Inject] private PartyCreateOrEditViewModelFactory PartyCreateOrEditViewModelFactory { get; set; } = null!;
        /// <summary>
        /// Null until OnInitialized runs, and both save methods skip saving while it is null.
        /// </summary>
        private EditContext? _editContext;

        [Parameter] public InterestedPartyAddOrEditViewModel InterestedParty { get; set; } = null!;
        public PartyCreateOrEditViewModel Party { get; set; }

        [Parameter] public Action OnClose { get; set; } = () => { };

        [Parameter] public Func<Task> OnSave { get; set; } = () => Task.CompletedTask;

        public void Cancel()
        {
            OnClose?.Invoke();
        }

        public async Task SaveAndCloseAsync()
        {
            // Hidden in the finally block, so the loader closes when validation fails, when the
            // save returns false, or when the save throws.
            _loaderAccessor.Loader.Show(string.Empty);
            try
            {
                if (_editContext != null && _editContext.Validate())
                {
                    var saved = await InterestedParty.SaveAsync();
                    if (saved)
                    {
                        // The parent's OnSave is awaited before OnClose, so the parent can refresh
                        // before the form goes away.
                        await OnSave.Invoke();
                        OnClose?.Invoke();
                        StateHasChanged();
                    }
                }
            }
            finally
            {
                _loaderAccessor.Loader.Hide();
            }
        }

        public async Task SaveAndAnotherAsync()
        {
            _loaderAccessor.Loader.Show(string.Empty);
            try
            {
                if (_editContext != null && _editContext.Validate())
                {
                    var saved = await InterestedParty.SaveAsync();
                    if (saved)
                    {
                        // Reset runs before OnSave and OnClose is not called, so the form stays
                        // open and is cleared for the next entry.
                        InterestedParty.Reset();
                        await OnSave.Invoke();
                        StateHasChanged();
                    }
                }
            }
            finally
            {
                _loaderAccessor.Loader.Hide();
            }
        }

        protected override void OnInitialized()
        {
            // OnInitialized runs once per component instance, so the context stays bound to the
            // first InterestedParty passed in.
            _editContext = new EditContext(InterestedParty);

            base.OnInitialized();
        }

        private async void OnAddPartyClicked()
        {
            // A new party view model is built each time, before the modal is made visible.
            Party = await PartyCreateOrEditViewModelFactory.CreatePartyCreateViewModelAsync();
            OnAddPartyModalVisibleChanged(true);
        }
        private bool _showAddPartyModal = false;
        /// <summary>
        /// Both the open and cancel paths go through this method, and StateHasChanged re-renders so
        /// the modal's visibility updates.
        /// </summary>
        private void OnAddPartyModalVisibleChanged(bool isVisible)
        {
            _showAddPartyModal = isVisible;
            StateHasChanged();
        }
        private void OnAddPartyCancel()
        {
            OnAddPartyModalVisibleChanged(false);
        }
        
        public void OnInterestedPartyTypeDropDownChange(object valueId)
        {
            // Passes the view model with the property names "TypeId" and "Types" to the shared
            // helper.
            DropDownDisableHelper.OnDropDownChange(InterestedParty, valueId, "TypeId", "Types");
        }
    }
}
