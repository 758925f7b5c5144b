/*
 * Shows and hides a modal for adjusting sales commitments, with the injected view model holding
 * the data and logic. Show initializes the view model, then makes the modal visible. Close hides
 * it, resets the view model and runs the caller's callback. The view model closes the modal
 * through a delegate, and its property changes re-render the component.
 */
using Blazored.FluentValidation;
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Features.Components.SalesCommitment.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Shared.Components.ContextMenu;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;
using LorvoVel.Shared.Dtos.CommitmentDtos;
using LorvoVel.Shared.Dtos.InventoryDtos;
using LorvoVel.Shared.Dtos.User;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Components.SalesCommitment
{
    public partial class AdjustSalesCommitmentsModal : ComponentBase
    {
        [Inject]
        private AdjustSalesCommitmentsViewModel ViewModel { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // Through InvokeAsync: choosing a farm reloads the commitments from a background task.
            ViewModel.PropertyChanged += (_, _) => InvokeAsync(StateHasChanged);
            // The view model calls this delegate to close the modal, so it takes the same hide,
            // reset and callback path.
            ViewModel.Close = Close;
        }

        public void Close()
        {
            VisibleChanged(false);
            ViewModel.SetDefaults();
            // InitializeAsync received this callback; it is null when Show got fewer than three
            // ids.
            ViewModel.OnCloseCallback?.Invoke();
        }

        public async void Show(int? securityId = null, int? farmId = null, int? accountId = null, Action onCloseCallback = null)
        {
            // Ids are kept only when all three are given: Show(5, 3, null, cb) initializes with
            // all nulls, so cb never runs.
            if (securityId != null && farmId != null && accountId != null)
            {
                await ViewModel.InitializeAsync(securityId, farmId, accountId, onCloseCallback);
            }
            else
            {
                await ViewModel.InitializeAsync(null, null, null, null);
            }

            // The modal appears only after initialization has finished.
            VisibleChanged(true);
            StateHasChanged();
        }

        private bool IsVisible { get; set; }
        private void VisibleChanged(bool visible) => IsVisible = visible;

        private void OnDepartmentDropDownChange(object valueId)
            => DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, "DepartmentId", nameof(ViewModel.Departments));
    }
}
