/*
 * Shows and hides an inventory-adjustment window while the injected view model holds all of its
 * state. Initialization links the view model's change notifications and callbacks to this
 * component. Show loads data, sets the mode and fills in the given values before making the window
 * visible. Close resets the view model and then hides the window.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Features.Components.ActualInventory.ViewModels;
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos.InventoryDtos;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Components.ActualInventory
{
    public partial class AdjustActualInventoryModal : ComponentBase
    {
        [Parameter] public EventCallback<bool> InventoryUpdated { get; set; }

        [Inject] private AdjustActualInventoryViewModel ViewModel { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // The markup reads view model state directly, so any property change triggers a
            // re-render.
            ViewModel.PropertyChanged += delegate (object _, PropertyChangedEventArgs _) { StateHasChanged(); };
            ViewModel.StateHasChanged = StateHasChanged;
            // Passes the parent's callback to the view model, which can then signal completed
            // adjustments.
            ViewModel.InventoryUpdated = InventoryUpdated;
        }

        public void Close()
        {
            ViewModel.SetDefaults();
            VisibleChanged(false);
        }

        public async void Show(ModalMode mode = ModalMode.Add, InventoryAddDto dto = null, bool showAddAnother = true)
        {
            await ViewModel.InitializeAsync();
            ViewModel.Mode = mode;
            ViewModel.ShowAddAnother = showAddAnother;
            await ViewModel.SetPreDefinedValues(dto);
            // Visibility is set only after the data and values are in place.
            VisibleChanged(true);
            StateHasChanged();
        }

        private void VisibleChanged(bool visible)
        {
            // The window's own close action also calls this, and that path hides the window
            // without calling SetDefaults.
            ViewModel.IsVisible = visible;
        }

        private void OnDepartmentDropDownChange(object valueId)
        {
            // The helper receives property names rather than values and updates the department
            // selection through them.
            DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, nameof(ViewModel.DepartmentId), nameof(ViewModel.Departments));
        }
    }
}
