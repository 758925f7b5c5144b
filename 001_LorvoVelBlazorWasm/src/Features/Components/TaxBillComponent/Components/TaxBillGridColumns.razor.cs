/*
 * Backs a grid-columns component for tax-bill items: parameters are applied and checked for the
 * Edit and Remove callbacks, then a context menu is built once that routes those two actions to
 * them.
 */
using LorvoVel.BlazorWasm.Features.Components.TaxBillComponent.ViewModels;
using LorvoVel.BlazorWasm.Shared.Components.ContextMenu;

using Microsoft.AspNetCore.Components;

namespace LorvoVel.BlazorWasm.Features.Components.TaxBillComponent.Components;

public partial class TaxBillGridColumns
{
    [Parameter] public bool Editable { get; set; } = true;
    private List<ContextMenuItem> ContextMenuActions { get; set; }
    [Parameter][EditorRequired] public Action<object> OnItemEdit { get; set; }
    [Parameter][EditorRequired] public Action<object> OnItemDelete { get; set; }
    [Parameter] public decimal TotalDue { get; set; }
    [Parameter] public bool IsCheckBoxEnabled { get; set; }

    public override Task SetParametersAsync(ParameterView parameters)
    {
        parameters.SetParameterProperties(this);

        // The check runs after every parameter set, so a parent that omits either callback fails
        // at render time rather than on a menu click.
        if (OnItemEdit is null) throw new InvalidOperationException($"{nameof(TaxBillGridColumns)} requires a {nameof(OnItemEdit)} parameter."); 
        if (OnItemDelete is null) throw new InvalidOperationException($"{nameof(TaxBillGridColumns)} requires a {nameof(OnItemDelete)} parameter."); 

        // An empty view lets the base lifecycle run without applying the parameters a second time.
        return base.SetParametersAsync(ParameterView.Empty);
    }

    protected override void OnInitialized()
    {
        // Runs only on first initialization, so the menu keeps the callbacks passed then even if
        // the parent later supplies new ones.
        ContextMenuActions = new List<ContextMenuItem>
        {
            new() { Text = "Edit", Action = OnItemEdit },
            new() { Text = "Remove", Action = OnItemDelete }
        };
    }
}
