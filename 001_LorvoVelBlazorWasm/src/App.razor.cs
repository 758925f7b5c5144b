/*
 * Code-behind for the root App component. It holds injected navigation, sign-out and JavaScript
 * services, and exposes a Title copied from the configured application options.
 */
using LorvoVel.BlazorWasm.Settings;
using LorvoVel.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.Options;
using Microsoft.JSInterop;

namespace LorvoVel.BlazorWasm
{
    public partial class App
    {
        #region Properties        

        [Inject]
        private SignOutSessionStateManager SignOutManager { get; set; }

        [Inject]
        private NavigationManager Navigation { get; set; }

        [Inject]
        private IJSRuntime JsRuntime { get; set; }

        [Inject]
        public IOptions<AppOptions> AppOptions { get; set; }

        public string Title { get; set; }

        #endregion

        #region Methods

        protected override void OnInitialized()
        {                       
            // The title is read once, when the component initializes. Later changes to the options
            // object do not update Title.
            Title = AppOptions.Value.AppTitle;
            base.OnInitialized();
        }        
        #endregion Methods
    }
}
