/*
 * Loads lookup data once when the component initializes and exposes its GL account types and
 * statement lines; both properties start as empty lists, so anything rendered before loading
 * finishes enumerates nothing.
 */
using LorvoVel.BlazorWasm.Shared.Components.Filters;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;

using Microsoft.AspNetCore.Components;

using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Budgeting.Components;

public partial class BudgetListGridColumns
{
    [Inject]
    LookupService LookupService { get; set; }
    public IEnumerable<LookupDto> GLTypes { get; set; } = new List<LookupDto>();
    public IEnumerable<LookupDto> StatementLines { get; set; } = new List<LookupDto>();

    protected override async Task OnInitializedAsync()
    {
        // A single awaited call supplies both lists.
        LoadLookupsModel lookup = await LookupService.GetLookupsAsync();
        GLTypes = lookup.GLAccountTypes;
        StatementLines = lookup.StatementLines;
    }
}
