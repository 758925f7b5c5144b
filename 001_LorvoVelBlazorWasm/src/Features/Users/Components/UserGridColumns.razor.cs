/*
 * Builds a two-entry row context menu for a user grid, binding the edit and enable/disable entries
 * to callbacks the parent component supplies.
 */
using LorvoVel.BlazorWasm.Features.Users.ViewModels;
using LorvoVel.BlazorWasm.Shared.Components.ContextMenu;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.User;
using Microsoft.AspNetCore.Components;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LorvoVel.BlazorWasm.Features.Users.Components;

public partial class UserGridColumns
{
    [Parameter, EditorRequired] public IEnumerable<LookupDto> Departments { get; set; }
    [Parameter, EditorRequired] public IEnumerable<LookupDto> UserGroups { get; set; }
    [Parameter, EditorRequired] public Action<object> OnEdit { get; set; }
    [Parameter, EditorRequired] public Action<object> OnStatusChange { get; set; }

    /// <summary>
    /// Starts as an empty list so the property is never null before initialization runs.
    /// </summary>
    protected List<ContextMenuItem> ContextMenuActions { get; set; } = new List<ContextMenuItem>();

    protected override async Task OnInitializedAsync()
    {
        // Runs only on first initialization, so the entries keep the OnEdit and OnStatusChange
        // delegates present at that moment, and later parameter updates do not rebuild them.
        ContextMenuActions = new List<ContextMenuItem>
            {
                new ContextMenuItem { Text = "Edit", Action = OnEdit },
                new ContextMenuItem { Text = "Enable/Disable", Action = OnStatusChange },
            };
    }
}
