/*
 * A row action menu: the button opens the context menu at the click position, and the chosen
 * entry's Action is called with the row object passed in Item.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Shared.Components.ContextMenu;

public class ContextMenuItem
{
    public string Text { get; set; }
    public Action<object> Action { get; set; }
    public bool Disabled { get; set; }
}

public partial class ContextMenu
{
    TelerikContextMenu<ContextMenuItem> ContextMenuRef { get; set; }

    [Parameter]
    public object Item { get; set; }

    object SelectedItem { get; set; }
    [Parameter]
    public List<ContextMenuItem> Actions { get; set; }

    [Parameter]
    public string Class { get; set; } = "";

    private async Task ShowRowOptions(MouseEventArgs e) {
        await ContextMenuRef.ShowAsync(e.ClientX, e.ClientY);
    }

    private void OnItemClick(ContextMenuItem menuItem) {
        // Every clickable entry needs an Action, because a null Action throws here.
        menuItem.Action.Invoke(Item);
    }
}
