/*
 * Hosts the tickler list step, with the component and its view model calling each other: the view
 * model drives loading, filtering and edits, and this component, passed in as IParentListView,
 * redraws the page and its grid on request. SetParametersAsync creates or reloads the view model
 * on every parameter pass.
 */
using LorvoVel.BlazorWasm.Features.Ticklers.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Ticklers.Components
{
    [Authorize(Policy = "CydeNexUser")]
    public partial class TicklersWizard : ComponentBase, IParentListView
    {
        [Inject] private TicklerViewModelFactory _ticklerViewModelFactory { get; set; }

        [Parameter] public TicklersViewModel ViewModel { get; set; }
        TicklerCreateOrEdit _ticklerEditView;
        TicklersGrid _grid;
        private ConfirmationDialog DeleteConfirmationDialog { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        public override async Task SetParametersAsync(ParameterView parameters)
        {
            await base.SetParametersAsync(parameters);

            // Parameters the parent does not supply keep their value, so once a view model is set
            // here, later passes take the reload branch instead of building a new one.
            if (ViewModel == null)
            {
                ViewModel = await _ticklerViewModelFactory.CreateListViewModelAsync(parentListView: this);
                await ViewModel.OnInitializedAsync();
            }
            else
            {
                await ViewModel.OnLoadAsync(this);
            }
        }

        public void UpdateView()
        {
            StateHasChanged();
        }

        public void GridRebind()
        {
            // The grid reference stays null until the markup renders the grid, which happens only
            // after loading ends with a non-empty list, so these calls do nothing before then.
            _grid?.Rebind();
        }

        public void ClearAllFilters()
        {
            _grid?.ClearAllFilters();
        }

        private void OnItemDelete(object item)
        {
            var tickler = item as TicklerItemViewModel;
            // The view model is asked to delete only from the callback handed to the dialog, not
            // when the grid raises the event.
            DeleteConfirmationDialog.Show(
                title: "Remove Tickler?",
                text: $"Are you sure you want to Remove the tickler {tickler.Dto.Id}? This action cannot be undone.",
                () => ViewModel.OnItemDeleteAsync(tickler), confirmButtonText: "Delete", declineButtonText: "Cancel");
        }
    }
}
