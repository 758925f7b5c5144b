/*
 * The start of the app: root components, the services (ServiceExtensions.AddLorvoVelServices), the
 * client options from the back end, then run.
 */
using LorvoVel.BlazorWasm;
using LorvoVel.BlazorWasm.Settings;
using LorvoVel.BlazorWasm.Utilities;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");

builder.Services.AddLorvoVelServices(builder.Configuration);

var appOptions = builder.Configuration.GetSection(AppOptions.ConfigKey).Get<AppOptions>();
await builder.Services.ConfigureClientAppOptionsAsync(appOptions.ApiBaseUrl);
await builder.Build().RunAsync();
