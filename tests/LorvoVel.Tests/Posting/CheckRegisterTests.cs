/*
 * Drives the check register page with bUnit against a backend host shared by the class. Checks are
 * seeded through Screen's API helpers, then the page is rendered, and row actions and dialog
 * buttons are clicked, waiting each time for the grid's status text to change. One test walks a
 * single check from written to cleared, back to written and on to stop pay. The other reprints a
 * check and reads the calls the download module recorded.
 */
using Bunit;
using LorvoVel.BlazorWasm.Features.Checks;
using LorvoVel.Tests.App;

namespace LorvoVel.Tests.Posting;

/// <summary>
/// Both tests use the same BackendHost instance, so data one test adds stays visible to the other;
/// rows are found by vendor name, and each test uses a different one.
/// </summary>
public class CheckRegisterTests : IClassFixture<BackendHost>
{
    private readonly BackendHost _backend;

    public CheckRegisterTests(BackendHost backend) => _backend = backend;

    [Fact]
    public async Task Check_is_cleared_then_its_cleared_status_removed_and_stopped()
    {
        var vendor = await Screen.AddAsync(_backend, "namedparty", new { orgName = "Prairie Seed Co", vendorTypeIds = new[] { 3 } });
        // The check is dated three days before today, while the clear date entered below is today.
        await Screen.ApiAsync(_backend, "check/addCheck", new { departmentId = 1, vendorId = vendor, amount = 75m, date = DateTime.Today.AddDays(-3), description = "Seed" });
        using var ctx = new AppTestContext(_backend);
        var screen = Screen.Render<CheckRegisterList>(ctx);
        screen.Wait(() => Assert.Contains("Prairie Seed Co", screen.Text(".k-grid")));

        screen.RowAction("Prairie Seed Co", "Clear");
        screen.Set("#dateCleared", DateTime.Today.ToString("yyyy-MM-dd"));
        screen.Click("Ok");
        screen.Wait(() => Assert.Contains("Cleared", screen.Text(".k-grid")));

        screen.RowAction("Prairie Seed Co", "Remove Cleared Status and Date");
        screen.Click("Yes");
        screen.Wait(() => Assert.Contains("Written", screen.Text(".k-grid")));

        screen.RowAction("Prairie Seed Co", "Stop Pay");
        screen.Click("Yes");
        screen.Wait(() => Assert.Contains("Stop Pay", screen.Text(".k-grid")));
    }

    [Fact]
    public async Task Reprinted_check_downloads_the_check_and_its_register()
    {
        var vendor = await Screen.AddAsync(_backend, "namedparty", new { orgName = "Cyclone Grain Bins" });
        var number = await Screen.ApiAsync(_backend, "check/addCheck", new { departmentId = 1, vendorId = vendor, amount = 310m, date = DateTime.Today, description = "Bin" });
        // The number addCheck returned is cast to int and sent in a one-element array, setting
        // that check's status before the page renders.
        await Screen.ApiAsync(_backend, "check/setCheckStatus/2", new[] { (int)number });
        using var ctx = new AppTestContext(_backend);
        // The download module must be set up before rendering so its invocations record the files
        // the reprint sends; the names are sorted before comparing, so their order of arrival does
        // not matter.
        var downloads = ctx.JSInterop.SetupModule("./_content/BlazorDownloadFile/blazorDownloadFile.js");
        var screen = Screen.Render<CheckRegisterList>(ctx);

        screen.RowAction("Cyclone Grain Bins", "Reprint");
        screen.Click("Yes");

        screen.Wait(() => Assert.Equal(["Checks.pdf", "ChecksRegister.pdf"],
            downloads.Invocations.Where(i => i.Identifier == "downloadFile").Select(i => (string)i.Arguments[0]!).Order()));
    }
}
