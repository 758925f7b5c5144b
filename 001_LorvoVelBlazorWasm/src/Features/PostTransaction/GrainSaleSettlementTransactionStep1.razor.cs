/*
 * Code-behind for the first step of a grain sale settlement form, which lends the shared view
 * model this component's re-render and close callbacks and forwards department drop-down changes
 * to a shared helper.
 */
using LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.PostTransaction;

public partial class GrainSaleSettlementTransactionStep1 : ComponentBase
{
    [Parameter]
    public GrainSaleSettlementTransactionViewModel ViewModel { get; set; } = null!;

    [Parameter, EditorRequired]
    public Action OnClose { get; set; } = null!;

    protected override void OnInitialized()
    {
        // Lets the view model trigger a re-render of this component whenever its own state
        // changes.
        ViewModel.StateHasChanged = StateHasChanged;
        ViewModel.OnClose = OnClose;

        base.OnInitialized();
    }

    private void OnDepartmentDropDownChange(object valueId)
    {
        // nameof keeps the property names the helper receives in step with any renames on the view
        // model.
        DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, nameof(ViewModel.DepartmentId), nameof(ViewModel.Departments));
    }
}
