/*
 * Loads the lookups once when the component initializes, wraps each security type in a list item,
 * and builds an Edit/Delete context menu whose actions pass the clicked row item to the callbacks
 * the parent supplies.
 */
using LorvoVel.BlazorWasm.Features.Securities.ViewModels;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;

namespace LorvoVel.BlazorWasm.Features.Securities.Components
{
    public partial class SecuritiesGridColumns
    {
        public class SecurityTypeListItem
        {
            public SecurityTypeListItem(LookupDto type)
            {
                Type = type;
            }

            public LookupDto Type { get; }
        }

        [Inject]
        private LookupService LookupService { get; set; }

        [Parameter, EditorRequired] public Action<object> OnItemEdit { get; set; }
        [Parameter, EditorRequired] public Action<object> OnItemDelete { get; set; }

        public List<SecurityTypeListItem> SecurityTypeListItems { get; set; }
        protected List<Shared.Components.ContextMenu.ContextMenuItem> ContextMenuActions { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // Both lists stay null until this await completes, so markup reading them must allow
            // for null.
            var model = await LookupService.GetLookupsAsync();
            SecurityTypeListItems = model.SecurityTypes.Select(i => new SecurityTypeListItem(i)).ToList();

            // The lambdas read OnItemEdit and OnItemDelete when clicked, so callbacks the parent
            // replaces later are still used.
            ContextMenuActions = new List<Shared.Components.ContextMenu.ContextMenuItem>()
            {
                new() { Text = "Edit", Action = item => { this.OnItemEdit(item); } },
                new() { Text = "Delete", Action = item => { this.OnItemDelete(item); } }
            };
        }
    }
}
