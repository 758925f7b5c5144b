using Bunit;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Tests.App;
using Microsoft.AspNetCore.Components;

namespace LorvoVel.Tests.Shell;

public class ShellTests : IClassFixture<BackendHost>
{
    private readonly BackendHost _backend;

    public ShellTests(BackendHost backend) => _backend = backend;

    [Fact]
    public void Staff_user_signs_in_and_sees_the_menu_and_sign_out()
    {
        using var ctx = new AppTestContext(_backend);
        Assert.True(ctx.User.HasClaim("CydeNexUser", "true"));

        var menu = ctx.Render<NavMenu>();
        menu.WaitForAssertion(() => Assert.Contains("Chart of Accounts", menu.Markup));
        Assert.Contains("Hangfire", menu.Markup);
        Assert.Contains("Log out", menu.Markup);
    }
}
