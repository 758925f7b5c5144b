using System.Net.Http.Json;
using Settings = LorvoVel.BlazorWasm.Settings;
using LorvoVel.Shared.Api;
using LorvoVel.Shared.Settings;

namespace LorvoVel.BlazorWasm.Utilities;

public static class ServiceExtensions
{
    /// <summary>
    /// Gets client options from external location
    /// </summary>
    /// <param name="services"></param>
    /// <param name="apiBaseUrl"></param>
    public static async Task ConfigureClientAppOptionsAsync(this IServiceCollection services, string apiBaseUrl)
    {
        using var scope = services.BuildServiceProvider().GetRequiredService<IServiceScopeFactory>().CreateScope();
        var clientOptionsResponse = await services.BuildServiceProvider()
                                                  .GetRequiredService<IHttpClientFactory>()
                                                  .CreateClient()
                                                  .GetAsync(apiBaseUrl + "api/v1/client-settings");
        // Setting values can't be passed via injection or otherwise.
        // They need to be queried either from the api controller, static file or hard coded
        var clientOptionsDto = (await clientOptionsResponse.Content
                   .ReadFromJsonAsync<ApiResponse<ClientAppOptionsDto>>())!
            .Data as ClientAppOptionsDto;
        services.Configure<Settings.ClientAppOptions>(options =>
        {
            options.IdleTimeoutMilliseconds = clientOptionsDto!.IdleTimeoutMilliseconds;
        });
    }
}
