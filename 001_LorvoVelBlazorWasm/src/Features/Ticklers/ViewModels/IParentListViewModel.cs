/*
 * The list behind a tickler form, as the form sees it: close the form and recount the items.
 */
namespace LorvoVel.BlazorWasm.Features.Ticklers.ViewModels;

public interface IParentListViewModel
{
    void CloseEditForm();
    Task UpdateHasItems();
}
