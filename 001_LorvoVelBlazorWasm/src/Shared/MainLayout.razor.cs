/*
 * Page frame that signs out users after a period of inactivity. After the first render it starts
 * an idle listener using IdleTimeoutMilliseconds from ClientAppOptions. When the listener fires,
 * HandleCustomEvent performs the same sign-out steps as the menu's Log out. CurrentYear feeds the
 * footer.
 */
using LorvoVel.BlazorWasm.Services.State;
using LorvoVel.BlazorWasm.Shared.IdleUser;
using LorvoVel.BlazorWasm.Settings;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Options;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;

namespace LorvoVel.BlazorWasm.Shared
{
    public partial class MainLayout
    {
        [Inject] public IOptions<ClientAppOptions> ClientAppOptions { get; set; } = null!;
        [Inject] private SignOutSessionStateManager SignOutManager { get; set; } = null!;
        [Inject] private NavigationManager Navigation { get; set; } = null!;
        [Inject] private IJSRuntime JsRuntime { get; set; } = null!;
        
        private IdleUserEventInterop? Interop { get; set; } = null;

        public int CurrentYear => DateTime.Now.Year;

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Only the first render sets up the listener, so it is registered once.
            if (!firstRender)
            {
                return;
            }

            Interop = new IdleUserEventInterop(JsRuntime);
            await Interop.SetupCustomEventCallback(HandleCustomEvent, ClientAppOptions.Value.IdleTimeoutMilliseconds);
        }

        private async Task HandleCustomEvent()
        {
            // The sign-out state must be set before navigating, as with the menu logout.
            await SignOutManager.SetSignOutState();
            Navigation.NavigateTo("authentication/logout");
        }


    }
}
