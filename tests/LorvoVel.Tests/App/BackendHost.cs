using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using LorvoVel.Backend;
using Microsoft.AspNetCore.Mvc.Testing;

// The screens' tests wait on rendering; run one at a time so a busy machine doesn't starve them.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LorvoVel.Tests.App;

/// <summary>
/// The Backend stand-in hosted in process, as the app's server.
/// </summary>
public sealed class BackendHost : WebApplicationFactory<EntityStore>
{
    /// <summary>
    /// Signs the user in through the sign-in stand-in (authorize with PKCE, then token) and
    /// answers the access token.
    /// </summary>
    public async Task<string> SignInAsync(string email)
    {
        using var client = CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
        var verifier = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
        var challenge = Convert.ToBase64String(SHA256.HashData(Encoding.ASCII.GetBytes(verifier))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        var authorize = await client.GetAsync($"/connect/authorize?client_id=lorvovel-client&redirect_uri=http://localhost/cb&response_type=code&state=s&nonce=n&code_challenge={challenge}&login_hint={email}");
        var code = System.Web.HttpUtility.ParseQueryString(authorize.Headers.Location!.Query)["code"];
        var token = await client.PostAsync("/connect/token", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["grant_type"] = "authorization_code", ["code"] = code, ["code_verifier"] = verifier, ["redirect_uri"] = "http://localhost/cb"
        }));
        return (string)(await token.Content.ReadFromJsonAsync<JsonObject>())!["access_token"];
    }
}
