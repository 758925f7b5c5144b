/*
 * Holds the Loader component once it has rendered, so any code can show, update or hide the
 * loading overlay.
 */
namespace LorvoVel.BlazorWasm.Shared;

public interface ILoaderAccessor
{
    Loader Loader { get; set; }
}
