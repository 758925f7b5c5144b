/*
 * Renders the client shell with bUnit against a backend host that is created once for the class
 * and shared by all its tests. Each test builds its own AppTestContext on that host. The tests
 * cover staff and customer sign-in, idle sign-out, notification counts and the error and loader
 * displays. A sign-out is detected by the NavigationManager URI ending in the logout route.
 */
using System.Net.Http.Json;
using Bunit;
using LorvoVel.BlazorWasm.Features.Notifications.Components;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Shared.IdleUser;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Tests.App;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;

namespace LorvoVel.Tests.Shell;

public class ShellTests : IClassFixture<BackendHost>
{
    private readonly BackendHost _backend;

    public ShellTests(BackendHost backend) => _backend = backend;

    [Fact]
    public void Staff_user_signs_in_sees_the_menu_and_signs_out()
    {
        using var ctx = new AppTestContext(_backend);
        // The default context signs in a staff user, as the claim shows.
        Assert.True(ctx.User.HasClaim("CydeNexUser", "true"));

        var menu = ctx.Render<NavMenu>();
        // The menu fills in asynchronously, so WaitForAssertion retries until the entry appears.
        menu.WaitForAssertion(() => Assert.Contains("Chart of Accounts", menu.Markup));
        Assert.Contains("Hangfire", menu.Markup);

        // Clicking the first item in the identity menu navigates to the logout route.
        ctx.Render<UserIdentity>().Find(".k-menu-group li").Click();
        Assert.EndsWith("authentication/logout", ctx.Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public async Task Idle_time_out_from_the_client_settings_signs_the_user_out()
    {
        using var ctx = new AppTestContext(_backend);
        // The client settings must be loaded before MainLayout renders, because the layout reads
        // the idle timeout from them when it registers its listener.
        await ctx.Services.ConfigureClientAppOptionsAsync("http://localhost:5000/");

        ctx.Render<MainLayout>();
        var listener = ctx.JSInterop.Invocations["addUserIdleListener"].Single();
        // The second argument is the timeout in milliseconds: 30 × 60 × 1000 = 1,800,000, which is
        // thirty minutes.
        Assert.Equal(30 * 60 * 1000, listener.Arguments[1]);

        // The first argument wraps the .NET helper. Calling OnUserInactive on the renderer's
        // dispatcher stands in for the JS idle callback.
        await ctx.Renderer.Dispatcher.InvokeAsync(((DotNetObjectReference<IdleEventHelper>)listener.Arguments[0]!).Value.OnUserInactive);
        Assert.EndsWith("authentication/logout", ctx.Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public void Customer_user_is_sent_to_the_customer_portal_with_no_navigation()
    {
        using var ctx = new AppTestContext(_backend, AppTestContext.Customer);
        Assert.True(ctx.User.HasClaim("CustomerPortalUser", "true"));
        Assert.False(ctx.User.HasClaim("CydeNexUser", "true"));

        var menu = ctx.Render<NavMenu>();
        // The redirect happens after the first render, so the URI check has to wait.
        menu.WaitForAssertion(() => Assert.EndsWith("customer-portal", ctx.Services.GetRequiredService<NavigationManager>().Uri));
        Assert.DoesNotContain("Chart of Accounts", menu.Markup);
    }

    [Fact]
    public async Task Badge_counts_unread_notifications_and_opening_one_marks_it_read()
    {
        var api = _backend.CreateClient();
        // Two notifications go to receiver 1 and one to receiver 2. The badge expects 2, so the
        // receiver-2 item does not count for this user.
        foreach (var description in new[] { "Department 1 is not balanced", "Account closed" })
            await api.PostAsJsonAsync("/api/v1/notification", new { ReceiverId = 1, Description = description, SentDate = DateTime.Today, NotificationTypeId = 1 });
        await api.PostAsJsonAsync("/api/v1/notification", new { ReceiverId = 2, Description = "For the customer", SentDate = DateTime.Today });

        using var ctx = new AppTestContext(_backend);
        var badge = ctx.Render<NotificationBadge>();
        badge.WaitForAssertion(() => Assert.Equal("2", badge.Find(".badge").TextContent));

        var table = ctx.Render<NotificationsTable>();
        table.WaitForAssertion(() => Assert.Equal(2, table.FindAll("tr.unread").Count));
        // The click sits inside WaitForAssertion so it retries until an unread row has loaded.
        table.WaitForAssertion(() => table.Find("tr.unread").Click());
        table.WaitForAssertion(() => Assert.Single(table.FindAll("tr.unread")));
        Assert.Contains("Detailed View", table.Markup);
        // After the table marks one row read, the separately rendered badge drops from 2 to 1
        // without being re-rendered.
        badge.WaitForAssertion(() => Assert.Equal("1", badge.Find(".badge").TextContent));
    }

    [Fact]
    public async Task Error_answer_shows_the_error_handlers_message_and_the_loader_shows_while_busy()
    {
        using var ctx = new AppTestContext(_backend);
        // The Loader is nested inside the ErrorHandler with a no-op callback, so both can write
        // into one piece of markup.
        var page = ctx.Render<ErrorHandler>(p => p.AddChildContent<Loader>(l => l.Add(x => x.OnStateHasChanged, () => { })));

        // Id 4711 has no account, so the service returns null, and the not-found message is shown
        // by the ErrorHandler.
        var account = await ctx.Renderer.Dispatcher.InvokeAsync(() => ctx.Services.GetRequiredService<AccountService>().GetAsync(4711));
        Assert.Null(account);
        page.WaitForAssertion(() => Assert.Contains("4711 not found", page.Markup));

        // The loader is reached through ILoaderAccessor. Show is dispatched on the renderer so the
        // busy text appears in the page.
        var loader = ctx.Services.GetRequiredService<ILoaderAccessor>().Loader;
        await ctx.Renderer.Dispatcher.InvokeAsync(() => loader.Show("Saving"));
        page.WaitForAssertion(() => Assert.Contains("Saving", page.Markup));
    }
}
