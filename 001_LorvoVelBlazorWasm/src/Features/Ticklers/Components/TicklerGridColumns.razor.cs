/*
 * Supplies a tickler grid's column data: a two-item row context menu wired to the parent's edit
 * and remove callbacks, plus tickler type, report type and term frequency lookup lists fetched
 * once when the component initializes.
 */
using LorvoVel.BlazorWasm.Features.Ticklers.ViewModels;
using LorvoVel.BlazorWasm.Shared.Components.ContextMenu;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.Tickler;
using Microsoft.AspNetCore.Components;

namespace LorvoVel.BlazorWasm.Features.Ticklers.Components;

public partial class TicklerGridColumns : ComponentBase
{
    [Inject] LookupService LookupService { get; set; }
    
    [Parameter][EditorRequired] public Action<object> OnItemEdit { get; set; }
    [Parameter][EditorRequired] public Action<object> OnItemDeleteAsync { get; set; }
    [Parameter][EditorRequired] public bool WizardMode { get; set; }

    protected List<ContextMenuItem> ContextMenuActions { get; set; } = new();
    /// <summary>
    /// Starts as an empty list so the grid can render before the lookup call finishes.
    /// </summary>
    public IEnumerable<LookupDto> TicklerTypes { get; set; } = new List<LookupDto>();
    public IEnumerable<LookupDto> ReportTypes { get; set; } = new List<LookupDto>();
    public IEnumerable<LookupDto> TermFrequencies { get; set; } = new List<LookupDto>();

    protected override async Task OnInitializedAsync()
    {
        // The menu copies the callback values once, at initialization, so later parameter changes
        // do not reach it.
        ContextMenuActions = new List<ContextMenuItem>()
        {
            new()
            {
                Text = "Edit",
                Action = OnItemEdit
            },
            new()
            {
                Text = "Remove",
                Action = OnItemDeleteAsync
            },
        };

        // Built before this await, so the menu is ready on the first render while the lookups
        // still load.
        var lookups = await LookupService.GetLookupsAsync();
        TicklerTypes = lookups.TicklerTypes;
        ReportTypes = lookups.ReportType;
        TermFrequencies = lookups.TermFrequency;
    }
}
