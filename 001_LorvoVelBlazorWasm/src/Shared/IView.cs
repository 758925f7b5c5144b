/*
 * A component as its view model sees it: something it can ask to redraw.
 */
namespace LorvoVel.BlazorWasm.Shared;

public interface IView
{
    void UpdateView();
}
