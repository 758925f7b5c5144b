/*
 * A wizard step (or its view model) that recounts its items to choose between grid and empty state.
 */
namespace LorvoVel.BlazorWasm.Pages.AccountWizard;

public interface IItemsUpdatable
{
    Task UpdateHasItems();
}
