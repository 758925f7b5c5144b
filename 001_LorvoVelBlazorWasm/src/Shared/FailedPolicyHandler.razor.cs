/*
 * Runs when a policy check fails. A signed-in user who meets the "CustomerPortalUser" policy is
 * sent to customer-portal. Anyone else stays on the "not authorized" text.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;

namespace LorvoVel.BlazorWasm.Shared
{
    public partial class FailedPolicyHandler
    {
        [Inject] private NavigationManager Navigation { get; set; } = null!;
        [Inject] private IAuthorizationService AuthorizationService { get; set; } = null!;

        [CascadingParameter] private Task<AuthenticationState>? AuthenticationState { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // No cascaded authentication state or no user means nothing is checked and the message
            // stays.
            if (AuthenticationState == null)
            {
                return;
            }

            var user = (await AuthenticationState)?.User;

            if (user == null)
            {
                return;
            }

            var authResult = await AuthorizationService.AuthorizeAsync(user, "CustomerPortalUser");

            if (authResult.Succeeded)
            {
                Navigation.NavigateTo("customer-portal");
            }
        }
    }
}
