using System.Net.Http.Json;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using BlazorDownloadFile;
using FluentValidation;
using LorvoVel.BlazorWasm.Authorization;
using LorvoVel.BlazorWasm.Features.Accounts.ViewModels;
using LorvoVel.BlazorWasm.Features.Components.ActualInventory.ViewModels;
using LorvoVel.BlazorWasm.Features.Components.OFAC.ViewModels;
using LorvoVel.BlazorWasm.Features.Components.ProjectedYield.ViewModels;
using LorvoVel.BlazorWasm.Features.TaxableAcreages.ViewModels;
using LorvoVel.BlazorWasm.Features.Ticklers.Validation;
using LorvoVel.BlazorWasm.Features.Ticklers.ViewModels;
using LorvoVel.BlazorWasm.Settings;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Services.Report;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Settings = LorvoVel.BlazorWasm.Settings;
using LorvoVel.Shared.Api;
using LorvoVel.Shared.Settings;

namespace LorvoVel.BlazorWasm.Utilities;

public static class ServiceExtensions
{
    /// <summary>
    /// Options from configuration, the back end's HttpClient with the access token handler,
    /// sign-in, authorization policies, and the services, view models, factories, validators and
    /// accessors the components inject.
    /// </summary>
    public static void AddLorvoVelServices(this IServiceCollection services, IConfiguration configuration)
    {
        var appOptions = configuration.GetSection(AppOptions.ConfigKey).Get<AppOptions>();
        var authOptions = configuration.GetSection(AuthOptions.ConfigKey).Get<AuthOptions>();
        var reportOptions = configuration.GetSection(ReportOptions.ConfigKey).Get<ReportOptions>();
        services.Configure<AppOptions>(configuration.GetSection(AppOptions.ConfigKey));
        services.Configure<AuthOptions>(configuration.GetSection(AuthOptions.ConfigKey));
        services.Configure<ReportOptions>(configuration.GetSection(ReportOptions.ConfigKey));

        // Every call to the back end and the report server carries the signed-in user's access token.
        services.AddScoped<CustomAuthorizationMessageHandler>();
        services.AddHttpClient("HTTPClientBackendService", client => client.BaseAddress = new Uri(appOptions.ApiBaseUrl))
            .AddHttpMessageHandler<CustomAuthorizationMessageHandler>();
        services.AddTransient(sp => sp.GetRequiredService<IHttpClientFactory>().CreateClient("HTTPClientBackendService"));
        services.AddHttpClient<IReportService, ReportService>(client => client.BaseAddress = new Uri(reportOptions.ApiBaseUrl))
            .AddHttpMessageHandler<CustomAuthorizationMessageHandler>();

        services.AddAuth0OidcAuthentication(options =>
        {
            options.ProviderOptions.Authority = authOptions.Authority;
            options.ProviderOptions.ClientId = authOptions.ClientId;
            options.ProviderOptions.ResponseType = "code";
            options.ProviderOptions.AdditionalProviderParameters.Add("audience", authOptions.Audience);
        }).AddAccountClaimsPrincipalFactory<RemoteAuthenticationState, CustomUserAccount, CustomAccountClaimsPrincipalFactory>();
        services.AddAuthorizationCore(options =>
        {
            foreach (var policy in new[] { Policies.CydeNexUser, Policies.CustomerPortalUser, Policies.SuperAdminUser })
                options.AddPolicy(policy, p => p.RequireClaim(policy));
        });

        services.AddSingleton<IErrorHandlerAccessor, ErrorHandlerAccessor>();
        services.AddSingleton<ILoaderAccessor, LoaderAccessor>();
        services.AddAutoMapper(_ => { }, typeof(MapProfiler));
        services.AddBlazorDownloadFile();

        // Each screen wires the OFAC results window's callbacks (Continue, override, delete) on its own copy:
        // a shared one ran the last screen's Continue (e.g. a manual check's) in the next.
        services.AddTransient<OFACResultsViewModel>();
        // So does each copy of a grain window (menu, Add Sales Commits, grain sales quick view): shared, the copies
        // showed stacked. And each visit of a list reads its officers anew (a shared one kept those of the first visit).
        services.AddTransient<AdjustActualInventoryViewModel>();
        services.AddTransient<AddAdjustProjectedYieldViewModel>();
        services.AddTransient<AccountListViewModel>();
        services.AddTransient<TaxableAcreageListViewModel>();

        // The app's classes that components inject, with the app's classes their constructors take,
        // and every FluentValidation validator of the app and of the shared part for its model type
        // (those built from the app's own services; the others are made by their callers).
        var pending = new Queue<Type>(typeof(App).Assembly.GetTypes()
            .SelectMany(t => t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            .Where(p => p.IsDefined(typeof(InjectAttribute)))
            .Select(p => p.PropertyType));
        var injected = new HashSet<Type>();
        while (pending.TryDequeue(out var type))
        {
            if (type.Assembly != typeof(App).Assembly || !type.IsClass || type.IsAbstract || !injected.Add(type)) continue;
            services.TryAddScoped(type);
            foreach (var parameter in type.GetConstructors().SelectMany(c => c.GetParameters()))
                pending.Enqueue(parameter.ParameterType);
        }
        foreach (var type in typeof(App).Assembly.GetTypes().Concat(typeof(ReportService).Assembly.GetTypes())
                     .Where(t => t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition && t.GetConstructors().Any(c => c.GetParameters()
                         .All(p => p.ParameterType.Assembly == typeof(App).Assembly || p.ParameterType.Assembly == typeof(ReportService).Assembly))))
        {
            foreach (var validated in type.GetInterfaces().Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IValidator<>)))
                services.AddScoped(validated, type);
        }
        // The tickler form's model has two validators: its own, which sets the pending transaction one as a part, decides.
        services.AddScoped<IValidator<TicklerCreateOrEditViewModel>, TicklerCreateOrEditViewModelValidation>();
    }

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
