using Bunit;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Tests.App;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;

namespace LorvoVel.Tests.Operations;

/// <summary>
/// Renders a page or modal inside what the app wraps it in (the root component, ErrorHandler and
/// MainLayout's Loader), and finds buttons by their text.
/// </summary>
public static class Screen
{
    public static IRenderedComponent<TelerikRootComponent> Render<T>(AppTestContext ctx, Action<ComponentParameterCollectionBuilder<T>> parameters = null)
        where T : IComponent
    {
        // Other builds share the machine, so a screen gets more than bUnit's default second to settle.
        BunitContext.DefaultWaitTimeout = TimeSpan.FromSeconds(15);
        return ctx.Render<TelerikRootComponent>(r => r.AddChildContent<ErrorHandler>(e => e.AddChildContent<Loader>(l => l
            .Add(x => x.OnStateHasChanged, () => { })
            .AddChildContent<T>(parameters ?? (_ => { })))));
    }

    public static void Click(this IRenderedComponent<TelerikRootComponent> screen, string text) =>
        screen.FindAll("button").Last(b => b.TextContent.Trim() == text).Click();

    /// <summary>
    /// Opens the context menu of the grid row that shows the text and picks the action.
    /// </summary>
    public static void RowAction(this IRenderedComponent<TelerikRootComponent> screen, string rowText, string action)
    {
        screen.FindAll("tr.k-master-row").First(r => r.TextContent.Contains(rowText)).QuerySelector("button .k-i-more-vertical")!.ParentElement!.Click();
        screen.FindAll("li.k-menu-item").First(li => li.TextContent.Trim() == action).Click();
    }
}
