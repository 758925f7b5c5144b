// Stand-in for the servers the LorvoVel front end talks to, in one program: it serves the built
// Blazor client, the sign-in service (SignIn.cs), the API (Api.cs), the report server
// (Reports.cs) and a note at /hangfire. Start: dotnet run --project stubs/Backend
using System.Text.Json.Nodes;
using LorvoVel.Backend;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets(); // the built client, as `dotnet run` serves it in any environment
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNameCaseInsensitive = true);
var app = builder.Build();

var seedFile = Path.Combine(builder.Environment.ContentRootPath, "seed.json");
var store = new EntityStore(seedFile);
var lookups = JsonNode.Parse(File.ReadAllText(seedFile))!["lookups"]!.AsObject();
var signIn = new SignIn();

app.UseBlazorFrameworkFiles();
app.UseStaticFiles();
signIn.Map(app, store);
Api.Map(app, store, signIn, lookups);
Reports.Map(app);
app.MapGet("/hangfire", () => Results.Content(
    "<html><body><h1>Hangfire</h1><p>The server's job dashboard is not part of this stand-in.</p></body></html>", "text/html"));
app.MapFallbackToFile("index.html");

app.Run();

public partial class Program;
