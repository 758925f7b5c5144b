using System.Net.Http.Json;
using System.Text.Json.Nodes;
using LorvoVel.Tests.App;

namespace LorvoVel.Tests.Operations;

/// <summary>
/// Creates records through the Backend's API, as another user of the system would have.
/// </summary>
public static class Api
{
    public static async Task<int> CreateAsync(BackendHost backend, string entity, object item)
    {
        using var client = backend.CreateClient();
        var response = await client.PostAsJsonAsync($"/api/v1/{entity}", item);
        return (int)(await response.Content.ReadFromJsonAsync<JsonObject>())!["data"]!["id"]!;
    }
}
