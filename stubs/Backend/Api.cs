// Stand-in for the API server at /api/v1: a generic in-memory endpoint for each entity (create,
// get, update, delete, search) and the other endpoints the front end calls, each answering from
// what was stored, in the project's ApiResponse envelope (Code 1 is success).
using System.Text.Json.Nodes;
using LorvoVel.Shared.Api;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Queries;

namespace LorvoVel.Backend;

public static class Api
{
    public static IResult Ok<T>(T data) => Results.Json(new ApiResponse<T> { Data = data });

    /// <summary>
    /// An error answer; a 400 carries its message as Data too, as the app's create calls read it.
    /// </summary>
    public static IResult Error(string message, int status = 400) =>
        Results.Json(new ApiResponse<object> { Code = 2, Data = status == 400 ? message : null, Messages = { new ApiMessage(message, "error") } }, statusCode: status);

    /// <summary>
    /// Gives a created account, farm or owner the internal id the server numbers it with, where none was given.
    /// </summary>
    public static JsonObject Numbered(string entity, JsonObject item)
    {
        var id = (int)item["id"];
        var internalId = entity.ToLowerInvariant() switch { "account" => $"{id:000000}", "farm" => $"F{id:00000}", "owner" => $"O{id:00000}", _ => null };
        if (internalId != null && (string)item["internalId"] is not { Length: > 0 }) item["internalId"] = internalId;
        return item;
    }

    public static void Map(WebApplication app, EntityStore store, SignIn signIn, JsonObject lookups)
    {
        var api = app.MapGroup("/api/v1");
        JsonObject CurrentUser(HttpRequest request) => signIn.CurrentUser(request, store);

        api.MapGet("/user/currentUser", (HttpRequest request) => CurrentUser(request) is { } user ? Ok(user) : Error("Not signed in", 401));
        api.MapGet("/client-settings", (IConfiguration config) => Ok(new { IdleTimeoutMilliseconds = config.GetValue("ClientApp:IdleTimeoutMilliseconds", 30 * 60 * 1000) }));
        api.MapGet("/lookups", () => Ok(lookups));

        // Notifications belong to the user they were sent to.
        api.MapPost("/notification/search", (HttpRequest request, SearchRequest search) =>
        {
            var userId = (int?)CurrentUser(request)?["id"];
            var (items, total) = store.Search(store.All("notification").Where(n => (int?)n["receiverId"] == userId), search);
            return Ok(new ListResultDto<JsonObject> { Items = items, TotalItemCount = total });
        });
        api.MapGet("/notification/unreadAmount", (HttpRequest request) =>
        {
            var userId = (int?)CurrentUser(request)?["id"];
            return Ok(store.All("notification").Count(n => (int?)n["receiverId"] == userId && !(bool)(n["isRead"] ?? false)));
        });
        api.MapPost("/notification/{id:int}/markAsRead", (int id, [Microsoft.AspNetCore.Mvc.FromBody] bool isRead) =>
            store.Update("notification", id, new JsonObject { ["isRead"] = isRead }) ? Ok(true) : Error("Notification not found", 404));

        // Each screen area's own endpoints (classes named *Api with a static Map like this one's).
        foreach (var area in typeof(Api).Assembly.GetTypes().Where(t => t.Name.EndsWith("Api") && t != typeof(Api)))
            area.GetMethod("Map")!.Invoke(null, new object[] { api, store, signIn });

        // The generic entity endpoints.
        api.MapPost("/{entity}/search", (string entity, SearchRequest search) =>
        {
            var (items, total) = store.Search(store.All(entity), search);
            return Ok(new ListResultDto<JsonObject> { Items = items, TotalItemCount = total });
        });
        api.MapGet("/{entity}/{id:int}", (string entity, int id) => store.Get(entity, id) is { } item ? Ok(item) : Error($"{entity} {id} not found", 404));
        api.MapPost("/{entity}", (string entity, JsonObject item) => Ok(Numbered(entity, store.Add(entity, item))));
        api.MapPut("/{entity}", (string entity, int id, JsonObject item) => store.Update(entity, id, item) ? Ok(true) : Error($"{entity} {id} not found", 404));
        api.MapDelete("/{entity}", (string entity, int id) => store.Delete(entity, id) ? Ok(true) : Error($"{entity} {id} not found", 404));
    }
}
