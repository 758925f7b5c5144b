/*
 * Checks the security list and create form: a seeded security must show in the grid, an empty save
 * must be refused, and a new security saved with its two GL accounts must show with the inventory
 * account's number.
 */
using Bunit;
using LorvoVel.BlazorWasm.Features.Securities.Views;
using LorvoVel.Tests.App;

namespace LorvoVel.Tests.Operations;

public class SecuritiesTests : IClassFixture<BackendHost>
{
    private readonly BackendHost _backend;

    public SecuritiesTests(BackendHost backend) => _backend = backend;

    [Fact]
    public async Task Security_is_listed_and_added_through_the_form_with_its_GL_accounts()
    {
        await Screen.AddAsync(_backend, "security", new { name = "Soybeans 2025", departmentId = 1, typeId = 3, cropYear = 2025, unitPrice = 11.5 });

        using var ctx = new AppTestContext(_backend);
        var screen = Screen.Render<SecurityList>(ctx);
        screen.Wait(() => Assert.Contains(screen.Page.FindAll(".k-grid tbody tr"), r => r.TextContent.Contains("Soybeans 2025") && r.TextContent.Contains("Grain")));

        screen.Click("Add Security");
        screen.Click("Save and Close");
        // Save on the empty form keeps it open with the name message.
        screen.Wait(() => Assert.Contains("Security Name is required", screen.Page.Markup));

        // A money market security takes an inventory GL account and an income GL account.
        await Screen.AddAsync(_backend, "glAccount", new { number = 12010, name = "MM Holdings", typeId = 1, nonFarmLevelId = 1, inventory = true });
        await Screen.AddAsync(_backend, "glAccount", new { number = 38120, name = "MM Interest", typeId = 3, nonFarmLevelId = 1 });
        screen.Set("#Name", "Prairie MM Fund");
        screen.Choose("#securityType", "1 Money Market Instrument"); // the list shows its items as "Id Name"
        // Both accounts were made while the form was open, so the pickers must find them when
        // searched.
        screen.Pick("glAccount", "MM Holdings");
        screen.Pick("incomeGLAccount", "MM Interest");
        screen.Click("Save and Close");
        // The grid row shows the inventory GL account by its number 12010.
        screen.Wait(() => Assert.Contains(screen.Page.FindAll(".k-grid tbody tr"), r => r.TextContent.Contains("Prairie MM Fund") && r.TextContent.Contains("12010")));
    }
}
