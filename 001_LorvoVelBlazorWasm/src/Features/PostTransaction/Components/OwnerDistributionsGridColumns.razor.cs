// Parameters of the owner distributions grid columns.
using Microsoft.AspNetCore.Components;

namespace LorvoVel.BlazorWasm.Features.PostTransaction.Components;

public partial class OwnerDistributionsGridColumns
{
    /// <summary>
    /// Tells from a view model property name whether that column may be edited.
    /// </summary>
    [Parameter] public Func<string, bool> IsEditableFunc { get; set; }
}
