/*
 * Code-behind for the customer portal asset statement criteria: initialization is handed to the
 * injected view model, along with StateHasChanged so it can trigger re-renders.
 */
using System.Threading.Tasks;
using Telerik.Blazor.Components;
using Microsoft.AspNetCore.Components;

namespace LorvoVel.BlazorWasm.Features.CustomerPortal.AssetStatement
{
    public partial class AssetStatementSelectionCriteria
    {
        [Inject] private CustomerPortalAssetStatementSelectionCriteriaViewModel ViewModel { get; set; } = default!;
        
        protected override async Task OnInitializedAsync()
        {
            await ViewModel.InitializeAsync(StateHasChanged);
            await base.OnInitializedAsync();
        }
    }
}
