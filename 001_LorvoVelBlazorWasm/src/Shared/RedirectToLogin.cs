/*
 * On initialization, sends the user to the login page with the current URL as the return URL
 * (carried in the history state, where the authentication library reads it).
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;

namespace LorvoVel.BlazorWasm.Shared
{
    public class RedirectToLogin : ComponentBase
    {
        [Inject] private NavigationManager Navigation { get; set; } = null!;

        protected override void OnInitialized()
        {
            Navigation.NavigateToLogin("authentication/login");
        }
    }
}
