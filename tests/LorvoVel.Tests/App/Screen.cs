using System.Net.Http.Json;
using System.Text.Json.Nodes;
using AngleSharp.Dom;
using Bunit;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Tests.App;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;

namespace LorvoVel.Tests.App;

/// <summary>
/// Renders a page or modal inside what the app wraps it in (the Telerik root, ErrorHandler and
/// MainLayout's Loader) and works its inputs as a user would.
/// </summary>
public class Screen
{
    public IRenderedComponent<TelerikRootComponent> Page { get; }

    private Screen(IRenderedComponent<TelerikRootComponent> page) => Page = page;

    public static Screen Render<T>(AppTestContext ctx, Action<ComponentParameterCollectionBuilder<T>> parameters = null) where T : IComponent =>
        new(ctx.Render<TelerikRootComponent>(r => r.AddChildContent<ErrorHandler>(e => e.AddChildContent<Loader>(l => l
            .Add(x => x.OnStateHasChanged, () => { }).AddChildContent<T>(parameters ?? (_ => { }))))));

    public string Text(string selector) => Page.Find(selector).TextContent;

    public void Wait(Action assertion) => Page.WaitForAssertion(assertion, TimeSpan.FromSeconds(15));

    // Repeats a step every 200 ms until it passes: for a step that waits on work the app finishes in a background
    // task (Task.Run), whose redraw the browser's single thread allows but the test renderer refuses.
    public void Poll(Action step)
    {
        for (var end = DateTime.Now.AddSeconds(15); ; Thread.Sleep(200))
        {
            try { step(); return; }
            catch (Exception) when (DateTime.Now < end) { }
        }
    }

    public void Click(string text) => Wait(() => Page.FindAll("button").First(b => b.TextContent.Trim() == text).Click());

    public void Set(string selector, string value) => Wait(() => Page.Find(selector).Change(value));

    // Chooses the option that shows the text in a drop-down list.
    public void Choose(string selector, string text) =>
        Wait(() => Page.Find(selector).Change(Page.FindAll(selector + " option").First(o => o.TextContent.Trim() == text).GetAttribute("value")));

    // Types into an Autocomplete and picks the suggestion that holds the text (on mouse-down, as the box does).
    public void Pick(string id, string text)
    {
        Wait(() => Assert.False(Page.Find("#" + id).HasAttribute("disabled")));
        Wait(() => Page.Find("#" + id).Input(text));
        Wait(() => Page.FindAll(".k-list-item").First(li => li.TextContent.Contains(text)).MouseDown());
    }

    // The last table row that holds the text (find it inside Wait).
    public IElement Row(string text) => Page.FindAll("tr").Last(tr => tr.TextContent.Contains(text));

    // Picks a menu entry (e.g. of NavMenu) by its text.
    public void Menu(string text) => Wait(() => Page.FindAll("li.k-menu-item").Last(li => li.TextContent.Trim() == text).Click());

    // Opens the row's menu (the row that holds the text) and picks the entry once it is enabled (a click on a
    // disabled entry would reach the row's own click handler instead).
    public void RowAction(string rowText, string action)
    {
        Wait(() => Page.FindAll(".k-grid tbody tr").First(tr => tr.TextContent.Contains(rowText)).QuerySelector("button")!.Click());
        Wait(() => Page.FindAll(".k-menu-item:not(.k-disabled)").First(i => i.TextContent.Trim() == action).Click());
    }

    /// <summary>
    /// Answers the data of a call to the Backend's API.
    /// </summary>
    public static async Task<JsonNode> ApiAsync(BackendHost backend, string path, object body)
    {
        using var client = backend.CreateClient();
        return (await (await client.PostAsJsonAsync("/api/v1/" + path, body)).Content.ReadFromJsonAsync<JsonObject>())!["data"];
    }

    /// <summary>
    /// Stores an entity through the Backend's API and answers its id.
    /// </summary>
    public static async Task<int> AddAsync(BackendHost backend, string entity, object item)
    {
        using var client = backend.CreateClient();
        var answer = await (await client.PostAsJsonAsync($"/api/v1/{entity}", item)).Content.ReadFromJsonAsync<JsonObject>();
        return (int)answer!["data"]!["id"]!;
    }
}
