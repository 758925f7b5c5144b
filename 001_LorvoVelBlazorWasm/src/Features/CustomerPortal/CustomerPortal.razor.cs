/*
 * Connects an injected view model to this component's rendering and then runs the view model's
 * setup.
 */
using LorvoVel.BlazorWasm.Features.CustomerPortal.ViewModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace LorvoVel.BlazorWasm.Features.CustomerPortal;

public partial class CustomerPortal
{
    protected override async Task OnInitializedAsync()
    {
        // Set before setup so that re-render requests from the view model reach this component.
        ViewModel.StateHasChanged = StateHasChanged;
        await ViewModel.InitializeAsync();
        await base.OnInitializedAsync();
    }

    [Inject]
    private CustomerPortalViewModel ViewModel { get; set; } = null!;
}
