/*
 * Opens the add form on the tickler list, checks that an empty save asks for an account, then
 * fills account, type, frequency, renewal term and description and saves. The grid must then hold
 * a row with the account, description, type and frequency together.
 */
using Bunit;
using LorvoVel.BlazorWasm.Features.Ticklers.Components;
using LorvoVel.Tests.App;

namespace LorvoVel.Tests.Operations;

public class TicklersTests : IClassFixture<BackendHost>
{
    private readonly BackendHost _backend;

    public TicklersTests(BackendHost backend) => _backend = backend;

    [Fact]
    public async Task Internal_tickler_is_added_through_the_form_and_listed_with_its_account()
    {
        var tag = Guid.NewGuid().ToString("N")[..6];
        // The random tag makes the account and the description unique on the shared backend.
        await Screen.AddAsync(_backend, "account", new { shortName = "OAK TRUST " + tag, internalId = "A-" + tag, departmentId = 1 });

        using var ctx = new AppTestContext(_backend);
        var screen = Screen.Render<Ticklers>(ctx);
        screen.Click("Add Tickler");
        screen.Click("Save and Close");
        screen.Wait(() => Assert.Contains("Account is required.", screen.Page.Markup));

        screen.Pick("AccountId", "OAK TRUST " + tag);
        screen.Choose("#ticklerTypeId", "Internal");
        screen.Choose("#termFrequencyId", "Monthly - same Day of Month");
        screen.Choose("#renewalTerm", "3");
        screen.Set("#Dto_Description", "Check the fence " + tag);
        screen.Click("Save and Close");
        screen.Wait(() => Assert.Contains(screen.Page.FindAll(".k-grid tbody tr"), r => r.TextContent.Contains("OAK TRUST " + tag)
            && r.TextContent.Contains("Check the fence " + tag) && r.TextContent.Contains("Internal") && r.TextContent.Contains("Monthly - same Day of Month")));
    }
}
