/*
 * Opens the manual check window from the navigation menu, checks that a description is required,
 * then prints a check and confirms it shows in the check register. The download module is set up
 * before rendering so both files the print sends are recorded. The register is rendered afterwards
 * in the same test context and reads the new check from the backend.
 */
using Bunit;
using LorvoVel.BlazorWasm.Features.Checks;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Tests.App;

namespace LorvoVel.Tests.Posting;

public class ManualCheckTests : IClassFixture<BackendHost>
{
    private readonly BackendHost _backend;

    public ManualCheckTests(BackendHost backend) => _backend = backend;

    [Fact]
    public async Task Manual_check_is_screened_printed_and_shows_in_the_check_register()
    {
        await Screen.AddAsync(_backend, "account", new { departmentId = 1, shortName = "Brandt Dairy", statusId = 1 });
        await Screen.AddAsync(_backend, "namedparty", new { orgName = "Hawkeye Fencing" });
        using var ctx = new AppTestContext(_backend);
        var downloads = ctx.JSInterop.SetupModule("./_content/BlazorDownloadFile/blazorDownloadFile.js");
        var menu = Screen.Render<NavMenu>(ctx);

        // Takes the last menu item whose trimmed text is exactly Manual Check, retrying until the
        // menu has rendered.
        menu.Wait(() => menu.Page.FindAll("li.k-menu-item").Last(li => li.TextContent.Trim() == "Manual Check").Click());
        menu.Pick("account", "Brandt Dairy");
        menu.Set("#amount", "245.75");
        menu.Click("Print Manual Check");
        menu.Wait(() => Assert.Contains("Description is required.", menu.Text(".k-window")));

        menu.Wait(() => menu.Page.Find(".k-window textarea").Change("Fence repair"));
        menu.Pick("owner", "Hawkeye Fencing");
        menu.Click("Print Manual Check");
        menu.Click("Continue");
        // Printing is confirmed only by two downloadFile calls; their names are not checked.
        menu.Wait(() => Assert.Equal(2, downloads.Invocations.Count(i => i.Identifier == "downloadFile")));

        var register = Screen.Render<CheckRegisterList>(ctx);
        register.Wait(() => Assert.Contains(register.Page.FindAll(".k-grid tbody tr"),
            r => r.TextContent.Contains("Hawkeye Fencing") && r.TextContent.Contains("245.75") && r.TextContent.Contains("Written")));
    }
}
