/*
 * Code-behind for the farms grid columns. On initialization it builds the row context-menu actions
 * from the two required callbacks, then loads manager users and state lookups through the injected
 * services. Each result is wrapped in a small item class to fill the column filter lists. Both
 * lists stay null until their awaits complete.
 */
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared.Components.ContextMenu;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.User;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.Farms;

public partial class FarmsGridColumns
{
    [Parameter, EditorRequired]
    public Action<object> OnItemEdit { get; set; } = null!;

    [Parameter, EditorRequired]
    public Action<object> OnItemDeleteAsync { get; set; } = null!;

    [Inject]
    private UsersService UsersService { get; set; } = null!;

    [Inject]
    private LookupService LookupService { get; set; } = null!;

    protected List<ContextMenuItem> ContextMenuActions { get; set; } = new();

    public List<OfficerFilterListItem> OfficersFilterList { get; set; } = null!;

    public List<StatesFilterListItem> StatesFilterList { get; set; } = null!;

    protected override async Task OnInitializedAsync()
    {
        // The menu is set before the first await, so it is ready for the first render; each item
        // passes its callback through unchanged.
        ContextMenuActions = new()
        {
            new ContextMenuItem { Text = "Edit", Action = OnItemEdit },
            new ContextMenuItem { Text = "Remove", Action = OnItemDeleteAsync }
        };

        // Called with "Manager" and a null second argument; each returned user becomes one filter
        // entry.
        var farmManagers = await UsersService.GetUsersAsync("Manager", null);
        OfficersFilterList = farmManagers.Select(x => new OfficerFilterListItem(x)).ToList();

        var lookups = await LookupService.GetLookupsAsync();
        StatesFilterList = lookups.States.Select(x => new StatesFilterListItem(x)).ToList();
    }

    /// <summary>
    /// Wraps one user, exposed as Officer, for the officer filter list.
    /// </summary>
    public class OfficerFilterListItem
    {
        public UserOutDto Officer { get; }

        public OfficerFilterListItem(
            UserOutDto officer)
        {
            Officer = officer;
        }
    }

    /// <summary>
    /// Wraps one state lookup, exposed as State, for the states filter list.
    /// </summary>
    public class StatesFilterListItem
    {
        public LookupDto State { get; }

        public StatesFilterListItem(LookupDto state)
        {
            State = state;
        }
    }
}
