/*
 * JS-callable target that forwards inactivity notices to the callback given at construction.
 */
using Microsoft.JSInterop;

namespace LorvoVel.BlazorWasm.Shared.IdleUser
{
    public class IdleEventHelper
    {
        private readonly Func<Task> _callback;

        public IdleEventHelper(Func<Task> callback)
        {
            _callback = callback;
        }

        /// <summary>
        /// The name must match what the script invokes.
        /// </summary>
        [JSInvokable]
        public async Task OnUserInactive()
        {
            await _callback.Invoke();
        }

    }
}
