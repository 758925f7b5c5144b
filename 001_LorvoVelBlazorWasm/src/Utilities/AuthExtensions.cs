/*
 * Registers OIDC remote authentication for a Blazor WebAssembly client whose provider options also
 * carry an end-session endpoint in a metadata seed. AddAuth0OidcAuthentication first registers a
 * post-configure step and then the remote authentication services with the caller's configure
 * callback. The post-configure step runs after the caller's configuration and fills gaps in the
 * default named options only. It sets the authentication type from the client id and turns missing
 * or relative redirect URIs into absolute ones against the app's base address.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using System.Text.Json.Serialization;

namespace LorvoVel.BlazorWasm.Utilities;

public static class AuthExtensions
{
    public static IRemoteAuthenticationBuilder<RemoteAuthenticationState, CustomUserAccount> AddAuth0OidcAuthentication(this IServiceCollection services, Action<RemoteAuthenticationOptions<Auth0OidcProviderOptions>> configure)
    {
        // TryAddEnumerable skips the registration when this implementation is already registered
        // for the interface, so calling the method twice does not add a second post-configurer.
        services.TryAddEnumerable(ServiceDescriptor.Scoped<IPostConfigureOptions<RemoteAuthenticationOptions<Auth0OidcProviderOptions>>, DefaultAuth0OidcOptionsConfiguration>());
        return services.AddRemoteAuthentication<RemoteAuthenticationState, CustomUserAccount, Auth0OidcProviderOptions>(configure);
    }
}

/// <summary>
///  Extend the <see cref="OidcProviderOptions"/> to add the additional Auth0 Metadata seed
/// </summary>
public class Auth0OidcProviderOptions : OidcProviderOptions
{
    /// <summary>
    /// Starts non-null so reading EndSessionEndpoint works even when configuration supplies no
    /// seed.
    /// </summary>
    public MetadataSeed MetadataSeed { get; set; } = new MetadataSeed();
}

/// <summary>
/// Add additional Auth0 well-known configuration properties required by the client.
/// </summary>
public class MetadataSeed
{
    /// <summary>
    /// The JSON name matches the OIDC discovery property, so the seed binds and serializes under
    /// end_session_endpoint.
    /// </summary>
    [JsonPropertyName("end_session_endpoint")]
    public string EndSessionEndpoint { get; set; }
}

internal class DefaultAuth0OidcOptionsConfiguration : IPostConfigureOptions<RemoteAuthenticationOptions<Auth0OidcProviderOptions>>
{
    private readonly NavigationManager _navigationManager;

    public DefaultAuth0OidcOptionsConfiguration(NavigationManager navigationManager)
    {
        _navigationManager = navigationManager;
    }

    public void Configure(RemoteAuthenticationOptions<Auth0OidcProviderOptions> options)
    {
        // Only an unset type is filled, so a value chosen by the caller wins.
        if (options.UserOptions.AuthenticationType == null)
        {
            options.UserOptions.AuthenticationType = options.ProviderOptions.ClientId;
        }

        var redirectUri = options.ProviderOptions.RedirectUri;
        // Absolute URIs are kept as given, while null or relative ones are resolved against the
        // app base; for a base ending in /app/, null becomes
        // .../app/authentication/login-callback.
        if (redirectUri == null || !Uri.TryCreate(redirectUri, UriKind.Absolute, out var _))
        {
            redirectUri ??= "authentication/login-callback";
            options.ProviderOptions.RedirectUri = _navigationManager.ToAbsoluteUri(redirectUri).AbsoluteUri;
        }

        var postLogoutRedirectUri = options.ProviderOptions.PostLogoutRedirectUri;
        if (postLogoutRedirectUri == null || !Uri.TryCreate(postLogoutRedirectUri, UriKind.Absolute, out var _))
        {
            postLogoutRedirectUri ??= "authentication/logout-callback";
            options.ProviderOptions.PostLogoutRedirectUri = _navigationManager.ToAbsoluteUri(postLogoutRedirectUri).AbsoluteUri;
        }
    }

    public void PostConfigure(string name, RemoteAuthenticationOptions<Auth0OidcProviderOptions> options)
    {
        // Named option instances other than the default are left untouched.
        if (string.Equals(name, Options.DefaultName))
        {
            Configure(options);
        }
    }
}
