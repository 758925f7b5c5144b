/*
 * Drives a budget-factors window: opening shows it and sets a loading flag while the injected view
 * model loads, closing clears the flag, resets the view model and hides it, and any view-model
 * property change re-renders the component.
 */
using LorvoVel.BlazorWasm.Features.Budgeting.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using Microsoft.AspNetCore.Components;

namespace LorvoVel.BlazorWasm.Features.Budgeting;

public partial class BudgetFactorsWindow : ComponentBase
{
    [Inject]
    public UpdateBudgetFactorsViewModel ViewModel { get; set; } = default!;
    public bool IsVisible { get; private set; } = false;
    public bool IsLoading { get; private set; } = false;

    protected override async Task OnInitializedAsync()
    {
        ViewModel.PropertyChanged += (_, _) => StateHasChanged();
    }

    public async Task OpenAsync()
    {
        OnVisibleChanged(true);
        IsLoading = true;
        await ViewModel.LoadAsync();
        IsLoading = false;
        // Re-renders explicitly because the loaded data and cleared flag arrive after the awaited
        // load.
        StateHasChanged();
    }

    public void Close()
    {
        IsLoading = false;
        ViewModel.Reset();
        OnVisibleChanged(false);
    }

    private void OnVisibleChanged(bool isVisible)
    {
        IsVisible = isVisible;
        StateHasChanged();
    }

    private void OnDepartmentDropDownChange(object valueId)
    {
        // Property names go through nameof, so renaming either view-model property keeps this call
        // in step.
        DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, nameof(ViewModel.DepartmentId), nameof(ViewModel.Departments));
    }
}
