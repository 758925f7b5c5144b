/*
 * Attaches access tokens to outgoing requests whose URLs fall under the main API base URL or the
 * report API base URL. When either setting is missing, the app's own base URI takes its place.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using LorvoVel.BlazorWasm.Settings;
using System.Net.Http.Json;

namespace LorvoVel.BlazorWasm.Utilities;

public class CustomAuthorizationMessageHandler : AuthorizationMessageHandler
{
    public CustomAuthorizationMessageHandler(IAccessTokenProvider provider, NavigationManager navigationManager, IOptions<AppOptions> appOptions, IOptions<ReportOptions> reportOptions) : base(provider, navigationManager)
    {
        ConfigureHandler(
            authorizedUrls: new[] { appOptions.Value?.ApiBaseUrl ?? navigationManager.BaseUri, reportOptions.Value?.ApiBaseUrl ?? navigationManager.BaseUri });
    }
}
