/*
 * Wraps async work in the shared Loader, hiding it in finally even on exceptions; Loader must be
 * assigned first.
 */
namespace LorvoVel.BlazorWasm.Shared
{
    public class LoaderAccessor : ILoaderAccessor
    {
        public Loader Loader { get; set; }

        public async Task WrapAsync(Func<Task> func)
        {
            Loader.Show("");
            try
            {
                await func();
            }
            finally
            {
                Loader.Hide();
            }
        }
    }
}
