/*
 * Code-behind for an add/adjust projected-yield modal whose state lives in an injected view model.
 * Initialization makes every view-model property change re-render the component and passes the
 * parent's Updated callback to the view model. Show reveals the modal, awaits initialization, then
 * applies mode and any supplied values; Close resets defaults before hiding.
 */
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Features.Components.ProjectedYield.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos.InventoryDtos;
using Microsoft.AspNetCore.Components;

namespace LorvoVel.BlazorWasm.Features.Components.ProjectedYield;

public partial class AddAdjustProjectedYieldModal
{
    [Inject]
    private AddAdjustProjectedYieldViewModel ViewModel { get; set; }

    [Parameter]
    public EventCallback<bool> Updated { get; set; }

    protected override async Task OnInitializedAsync()
    {
        ViewModel.PropertyChanged += (_, _) => StateHasChanged();
        // The view model raises the parent's callback itself, so it must be assigned before any
        // save runs.
        ViewModel.Updated = Updated;
    }

    /// <summary>
    /// Close modal
    /// </summary>
    public async Task Close()
    {
        await ViewModel.SetDefaults();
        ViewModel.VisibleChanged(false);
    }

    /// <summary>
    /// Refreh dialogs with data
    /// </summary>
    public async void Show(ModalMode mode = ModalMode.Add, InventoryAddDto dto = null)
    {
        ViewModel.VisibleChanged(true);
        await ViewModel.InitializeAsync();
        // Mode and preset values are applied only after InitializeAsync completes.
        ViewModel.Mode = mode;
        ViewModel.SetPreDefinedValues(dto);
        StateHasChanged();
    }

    /// <summary>
    /// Department has changed
    /// </summary>
    private void OnDepartmentDropDownChange(object valueId)
        => DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, nameof(ViewModel.DepartmentId), nameof(ViewModel.Departments));
}
