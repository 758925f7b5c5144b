/*
 * On initialization, sends the user to the login page with the current URL escaped as returnUrl.
 */
using Microsoft.AspNetCore.Components;

namespace LorvoVel.BlazorWasm.Shared
{
    public class RedirectToLogin : ComponentBase
    {
        [Inject] private NavigationManager Navigation { get; set; } = null!;

        protected override void OnInitialized()
        {
            Navigation.NavigateTo($"authentication/login?returnUrl={Uri.EscapeDataString(Navigation.Uri)}");
        }
    }
}
