/*
 * In Add mode, sets Code to the Id of the last Lookup entry, as text.
 */
namespace LorvoVel.BlazorWasm.Features.SystemTables.Components;

public partial class BasicLookupWithCodeInsteadId : BasicLookupModal
{
    private void SetCode()
    {
        if (ActionName == "Add")
        {
            Code = Lookup.Last().Id.ToString();
        }
    }
}
