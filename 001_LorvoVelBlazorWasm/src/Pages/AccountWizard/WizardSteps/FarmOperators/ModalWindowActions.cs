/*
 * Bundles the callbacks a modal form uses to reach its owner: close itself, refresh the owner,
 * rebind the owner's grid, and asynchronously recount items.
 */
namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.FarmOperators;

public class ModalWindowActions
{
    public ModalWindowActions(Action close, Action updateParent, Action gridRebind, Func<Task> updateHasItems)
    {
        Close = close;
        UpdateParent = updateParent;
        GridRebind = gridRebind;
        UpdateHasItems = updateHasItems;
    }

    public Action Close { get; }

    public Action UpdateParent { get; }

    public Action GridRebind { get; }

    public Func<Task> UpdateHasItems { get;}
}
