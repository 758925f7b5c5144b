using System.Runtime.CompilerServices;
using System.Security.Claims;
using Bunit;
using Microsoft.AspNetCore.Authorization;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Services.State;
using LorvoVel.BlazorWasm.Utilities;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication.Internal;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Http;
using Microsoft.Extensions.Options;

namespace LorvoVel.Tests.App;

/// <summary>
/// A bUnit context with the app's services registered as Program.cs registers them, from the
/// app's own appsettings.json, talking to the in-process Backend as the user signed in there.
/// </summary>
public class AppTestContext : BunitContext
{
    public const string Admin = "admin@lorvovel.local";
    public const string Customer = "customer@lorvovel.local";

    private volatile bool _polled;

    public AppTestContext(BackendHost backend, string email = Admin)
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        DefaultWaitTimeout = TimeSpan.FromSeconds(15);
        // The unread notification count is polled once per test, not again while the context goes away.
        var configuration = new ConfigurationBuilder()
            .AddJsonFile(Path.Combine(SourceRoot, "001_LorvoVelBlazorWasm", "wwwroot", "appsettings.json"))
            .AddInMemoryCollection(new Dictionary<string, string> { ["App:UnreadNotificationsInterval"] = "-1" })
            .Build();
        Services.AddLorvoVelServices(configuration);
        Services.ConfigureAll<HttpClientFactoryOptions>(o => o.HttpMessageHandlerBuilderActions.Add(b => b.PrimaryHandler = backend.Server.CreateHandler()));
        Services.AddScoped(_ =>
        {
            var state = new StateContainer();
            state.OnChange += () => _polled = true;
            return state;
        });
        Services.AddSingleton<IAccessTokenProvider>(new SignedInTokenProvider(backend.SignInAsync(email).GetAwaiter().GetResult()));

        // The user as the app's claims factory makes it from the signed-in account.
        Services.AddSingleton<AuthenticationStateProvider>(sp => new SignedInStateProvider(
            new CustomAccountClaimsPrincipalFactory(new TokenProviderAccessor(sp), sp.GetRequiredService<IHttpClientFactory>())
                .CreateUserAsync(new CustomUserAccount { AdditionalProperties = new Dictionary<string, object> { ["name"] = email, ["email"] = email } },
                    new RemoteAuthenticationUserOptions { AuthenticationType = "oidc", NameClaim = "name" }).AsTask()));
        Services.AddCascadingAuthenticationState();
        // The app's own policies decide, not bUnit's placeholder.
        Services.AddSingleton<IAuthorizationService, DefaultAuthorizationService>();
        Services.AddSingleton<IAuthorizationPolicyProvider, DefaultAuthorizationPolicyProvider>();
    }

    /// <summary>
    /// Lets a started notification poll finish before the services go away.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && Services.GetService<NotificationScheduler>()?.Timer != null)
        {
            SpinWait.SpinUntil(() => _polled, TimeSpan.FromSeconds(5));
        }
        base.Dispose(disposing);
    }

    public ClaimsPrincipal User => Services.GetRequiredService<AuthenticationStateProvider>().GetAuthenticationStateAsync().Result.User;

    /// <summary>
    /// The repository root: three folders up from this source file.
    /// </summary>
    public static string SourceRoot { get; } = Root();

    private static string Root([CallerFilePath] string file = "") =>
        Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file)!, "..", "..", ".."));

    private sealed class SignedInTokenProvider(string token) : IAccessTokenProvider
    {
        public ValueTask<AccessTokenResult> RequestAccessToken() => RequestAccessToken(new AccessTokenRequestOptions());

        public ValueTask<AccessTokenResult> RequestAccessToken(AccessTokenRequestOptions options) =>
            ValueTask.FromResult(new AccessTokenResult(AccessTokenResultStatus.Success,
                new AccessToken { Value = token, Expires = DateTimeOffset.Now.AddHours(1) }, null, null));
    }

    private sealed class TokenProviderAccessor(IServiceProvider services) : IAccessTokenProviderAccessor
    {
        public IAccessTokenProvider TokenProvider => services.GetRequiredService<IAccessTokenProvider>();
    }

    private sealed class SignedInStateProvider(Task<ClaimsPrincipal> user) : AuthenticationStateProvider
    {
        public override async Task<AuthenticationState> GetAuthenticationStateAsync() => new(await user);
    }
}
