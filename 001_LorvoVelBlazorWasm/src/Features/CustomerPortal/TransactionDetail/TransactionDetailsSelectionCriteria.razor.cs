/*
 * Blazor code-behind that initializes the injected view model, passing it the component's
 * StateHasChanged so the view model can trigger re-renders.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;

namespace LorvoVel.BlazorWasm.Features.CustomerPortal.TransactionDetail;

public partial class TransactionDetailsSelectionCriteria
{
    [Inject] private TransactionDetailsSelectionCriteriaViewModel ViewModel { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await ViewModel.InitializeAsync(StateHasChanged);
        await base.OnInitializedAsync();
    }
}
