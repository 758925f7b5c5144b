/*
 * Loads the general ledger account lookup lists once when the component initializes, then sets up
 * a single "Edit" context menu entry that hands the clicked row to the parent's edit callback.
 */
using LorvoVel.BlazorWasm.Features.GLAccounts.ViewModels;
using LorvoVel.BlazorWasm.Shared.Components.ContextMenu;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using Microsoft.AspNetCore.Components;

namespace LorvoVel.BlazorWasm.Features.GLAccounts.Components
{
    public partial class GLAccountsGridColumns : ComponentBase
    {
        [Inject] private LookupService LookupService { get; set; } = default!;

        protected List<ContextMenuItem>? ContextMenuActions { get; set; }

        /// <summary>
        /// The four lookup lists start empty, so they can be enumerated before the load finishes.
        /// </summary>
        private IEnumerable<LookupDto> _types { get; set; } = new List<LookupDto>();
        private IEnumerable<LookupDto> _statementLines { get; set; } = new List<LookupDto>();
        private IEnumerable<LookupDto> _nonFarmLevels { get; set; } = new List<LookupDto>();
        private IEnumerable<LookupDto> _taxWorksheets { get; set; } = new List<LookupDto>();

        [Parameter, EditorRequired] public Action<object> OnItemEdit { get; set; } = default!;

        protected override async Task OnInitializedAsync()
        {
            // One awaited call supplies all four lists; until it returns, they stay empty and the
            // menu stays null.
            var lookups = await LookupService.GetLookupsAsync();

            _types = lookups.GLAccountTypes;
            _statementLines = lookups.StatementLines;
            _nonFarmLevels = lookups.NonFarmLevels;
            _taxWorksheets = lookups.TaxWorksheets;

            ContextMenuActions = new()
            {
                new ContextMenuItem()
                {
                    Text = "Edit",
                    Action = item => OnItemEdit(item!)
                }
            };
        }
    }
}
