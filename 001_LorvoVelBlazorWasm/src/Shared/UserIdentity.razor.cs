/*
 * Builds the header menu. A signed-in user gets "User Profile" with a "Log out" entry, and anyone
 * else gets a "Log in" link. The item template cancels default link navigation, so every click
 * goes through OnMainMenuClick.
 */
using LorvoVel.BlazorWasm.Utilities;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;

namespace LorvoVel.BlazorWasm.Shared
{
    public partial class UserIdentity
    {
        [Inject] private SignOutSessionStateManager SignOutManager { get; set; } = null!;
        [Inject] private NavigationManager Navigation { get; set; } = null!;

        private List<MenuItem> _userProfileMenuItems = null!;
        private List<MenuItem> _unAuthorizedMenuItems = null!;

        private const string _logoutCommandName = "logout";
        private string _loginLink = null!;
        public string notificationsUrl = "/notifications";

        protected override Task OnInitializedAsync()
        {
            // Captured once at initialization, so the return URL is the page where this component
            // was created.
            _loginLink = $"authentication/login?returnUrl={Uri.EscapeDataString(Navigation.Uri)}";

            _userProfileMenuItems = new List<MenuItem>
            {
                new MenuItem("User Profile", null, null, new List<MenuItem> { new MenuItem("Log out", "", null, null, false, _logoutCommandName) })
            };

            _unAuthorizedMenuItems = new List<MenuItem>
            {
                new MenuItem("Log in", _loginLink)
            };

            return base.OnInitializedAsync();
        }

        private async Task OnMainMenuClick(MenuItem menuItem)
        {
            // Log out is matched by command name first, because its Url is an empty string rather
            // than null.
            if (menuItem.CommandName == _logoutCommandName)
            { 
                // The logout page expects this sign-out state to be set first, otherwise it does
                // not complete the sign-out.
                await SignOutManager.SetSignOutState();
                Navigation.NavigateTo("authentication/logout");
            }
            else if (menuItem.Url != null)
            {
                // "User Profile" has a null Url, so clicking it does nothing.
                Navigation.NavigateTo(menuItem.Url);
            }
        }
    }
}
