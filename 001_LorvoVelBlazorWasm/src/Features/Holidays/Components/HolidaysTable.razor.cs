/*
 * Code-behind for a table of holidays: the parent supplies the rows through Items, and
 * HandleOnReadItems hands them to Grid when it reads. Assigning Items calls Grid.Rebind so a new
 * collection is read again. The single Remove menu entry passes the clicked row to the parent's
 * OnDelete.
 */
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Features.Holidays.ViewModels;
using LorvoVel.BlazorWasm.Shared.Components.ContextMenu;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Holidays.Components;

public partial class HolidaysTable
{
    public NorroLin<HolidayViewModel>? Grid { get; set; }

    [EditorRequired]
    [Parameter]
    public IEnumerable<HolidayViewModel> Items
    {
        get => _items;
        set
        {
            _items = value;
            // Grid is null until it is assigned, so an early set only stores the items.
            Grid?.Rebind();
        }
    }

    [EditorRequired]
    [Parameter]
    public Action<HolidayViewModel> OnDelete { get; set; } = null!;

    private IEnumerable<HolidayViewModel> _items = Enumerable.Empty<HolidayViewModel>();

    private List<ContextMenuItem> GetContextMenuActions()
    {
        List<ContextMenuItem> items = new()
        {
            new ContextMenuItem
            {
                Text = "Remove",
                Action = HandleDelete
            }
        };

        return items;
    }
    private void HandleDelete(object item)
    {
        // The cast throws if the menu passes anything other than a HolidayViewModel.
        OnDelete((HolidayViewModel)item);
    }

    private Task HandleOnReadItems(GridReadEventArgs args)
    {
        args.Data = Items;
        // No paging or filtering happens here, so Total is the full count; Count() enumerates
        // Items a second time.
        args.Total = Items.Count();

        return Task.CompletedTask;
    }
}
