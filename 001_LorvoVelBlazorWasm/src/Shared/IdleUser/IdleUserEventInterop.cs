/*
 * Registers a .NET callback with the JavaScript function addUserIdleListener and a timeout. The
 * script then calls OnUserInactive on IdleEventHelper.
 */
using Microsoft.JSInterop;

namespace LorvoVel.BlazorWasm.Shared.IdleUser
{
    public class IdleUserEventInterop : IDisposable
    {
        private readonly IJSRuntime _jsRuntime;
        private DotNetObjectReference<IdleEventHelper> Reference;

        public IdleUserEventInterop(IJSRuntime jsRuntime)
        {
            _jsRuntime = jsRuntime;
        }

        public ValueTask<string> SetupCustomEventCallback(Func<Task> callback, int timeout)
        {
            // The reference is kept so Dispose can release it.
            Reference = DotNetObjectReference.Create(new IdleEventHelper(callback));

            return _jsRuntime.InvokeAsync<string>("addUserIdleListener", Reference, timeout);
        }

        /// <summary>
        /// Null-safe, so disposing before setup does nothing.
        /// </summary>
        public void Dispose() => Reference?.Dispose();

    }
}
