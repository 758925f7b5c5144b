/*
 * Serves the tickler list page at /ticklers, restricted by an authorization policy. When
 * parameters are set, it either builds a view model through the factory, passing itself in, and
 * initializes it, or reloads the existing one with itself. The view model can then use UpdateView,
 * GridRebind and ClearAllFilters to refresh this component or its grid. Deletion goes through a
 * confirmation dialog before the view model removes the item.
 */
using LorvoVel.BlazorWasm.Features.Ticklers.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace LorvoVel.BlazorWasm.Features.Ticklers.Components
{
    [Authorize(Policy = "CydeNexUser")]
    [Route("/ticklers")]
    public partial class Ticklers : ComponentBase, IParentListView
    {
        private TicklerCreateOrEdit _ticklerEditView;
        private TicklersGrid _grid;

        [Inject]
        private TicklerViewModelFactory _ticklerViewModelFactory { get; set; }

        [Parameter]
        public TicklersViewModel ViewModel { get; set; }
        private ConfirmationDialog DeleteConfirmationDialog { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        public override async Task SetParametersAsync(ParameterView parameters)
        {
            await base.SetParametersAsync(parameters);
            // This check comes after base.SetParametersAsync, so a view model supplied by the
            // parent is already assigned before deciding whether to build one.
            if (ViewModel == null)
            {
                var viewModel = await _ticklerViewModelFactory.CreateListViewModelAsync(this);
                ViewModel = viewModel;
                await ViewModel.OnInitializedAsync();
            }
            else await ViewModel.OnLoadAsync(this);
        }

        public void UpdateView()
        {
            StateHasChanged();
        }

        public void GridRebind()
        {
            // The grid reference is null until the grid has rendered, so calls before then do
            // nothing.
            _grid?.Rebind();
        }

        public void ClearAllFilters()
        {
            _grid?.ClearAllFilters();
        }

        private void OnItemDelete(object item)
        {
            var tickler = item as TicklerItemViewModel;
            // The deletion is passed as a callback, so the view model removes the tickler only if
            // the dialog invokes it.
            DeleteConfirmationDialog.Show(
                "Remove Tickler?",
                $"Are you sure you want to Remove the tickler {tickler.Dto.Id}? " +
                "This action cannot be undone.",
                async () => { await ViewModel.OnItemDeleteAsync(tickler); },
                "Delete",
                "Cancel"
            );
        }
    }
}
