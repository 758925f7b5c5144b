/*
 * Code-behind for a modal that keeps its visibility on a passed-in view model.
 */
using Microsoft.AspNetCore.Components;

namespace LorvoVel.BlazorWasm.Features.Checks;

public partial class ClearDateModal
{
    [Parameter]
    public ViewModels.ClearDateViewModel ViewModel { get; set; } = null!;
    /// <summary>
    /// Copies the dialog's visibility change into the view model.
    /// </summary>
    private void VisibleChanged(bool visible) { ViewModel.IsVisible = visible; }
}
