// Stand-in for the BlazorDownloadFile package, written for this project: the service registration.
using Microsoft.Extensions.DependencyInjection;

namespace BlazorDownloadFile;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddBlazorDownloadFile(this IServiceCollection services) =>
        services.AddScoped<IBlazorDownloadFileService, BlazorDownloadFileService>();
}
