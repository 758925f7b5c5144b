/*
 * Builds the signed-in user's claims principal and adds group-based claims fetched from the
 * backend. The base factory creates the principal from the account, and only an authenticated
 * result triggers a call to the current-user endpoint through the named HttpClient. Any failure in
 * the request or while reading the response is caught and written to the console. The principal is
 * still returned, so sign-in completes without the extra claims.
 */
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication.Internal;
using LorvoVel.Shared.Api;
using LorvoVel.Shared.Dtos.User;
using System.Net.Http.Json;
using System.Security.Claims;
using Claims = System.Security.Claims;

namespace LorvoVel.BlazorWasm.Utilities;

public class CustomAccountClaimsPrincipalFactory : AccountClaimsPrincipalFactory<CustomUserAccount>
{
    private readonly IHttpClientFactory _httpClientFactory;

    public CustomAccountClaimsPrincipalFactory(IAccessTokenProviderAccessor accessor, IHttpClientFactory httpClientFactory) : base(accessor)
    {
        _httpClientFactory = httpClientFactory;
    }

    public override async ValueTask<ClaimsPrincipal> CreateUserAsync(CustomUserAccount account, RemoteAuthenticationUserOptions options)
    {
        ClaimsPrincipal initialUser = await base.CreateUserAsync(account, options);
        if (initialUser.Identity is {IsAuthenticated: true})
        {
            // Identity is typed as IIdentity, and the cast to ClaimsIdentity is what allows claims
            // to be added.
            var userIdentity = (ClaimsIdentity)initialUser.Identity;

            var httpClient = _httpClientFactory.CreateClient("HTTPClientBackendService");

            try
            {
                HttpResponseMessage response = await httpClient.GetAsync("/api/v1/user/currentUser");

                ApiResponse<UserOutDto> user = await response.Content.ReadFromJsonAsync<ApiResponse<UserOutDto>>();

                // Disabled users receive none of the extra claims.
                if (user.Data.IsEnabled)
                {
                    // Each enabled user gets exactly one of CustomerPortalUser or CydeNexUser, and
                    // a Super Admin gets SuperAdminUser on top of CydeNexUser.
                    if (user.Data.UserGroup.Name == "Customer")
                    {
                        userIdentity.AddClaim(new Claim("CustomerPortalUser", "true"));
                    }
                    else
                    {
                        userIdentity.AddClaim(new Claim("CydeNexUser", "true"));
                    }

                    if (user.Data.UserGroup.Name == "Super Admin")
                    {
                        userIdentity.AddClaim(new Claim("SuperAdminUser", "true"));
                    }
                }
            }
            catch (Exception)
            {
                //API is down or something else went wrong, just log the error
                Console.WriteLine("Exception happened trying to get user info");
            }
        }

        return initialUser;
    }
}
