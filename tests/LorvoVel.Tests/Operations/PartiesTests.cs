/*
 * Drives the Parties page against the shared backend: opens the create form, checks the short-name
 * message, fills and saves a party, then filters the grid by name and by address before clearing
 * the filters. An owner party made through the API beforehand is the row that must come back once
 * the filters are cleared.
 */
using Bunit;
using LorvoVel.BlazorWasm.Pages.Parties;
using LorvoVel.Tests.App;

namespace LorvoVel.Tests.Operations;

public class PartiesTests : IClassFixture<BackendHost>
{
    private readonly BackendHost _backend;

    public PartiesTests(BackendHost backend) => _backend = backend;

    [Fact]
    public async Task Party_is_added_through_the_form_and_listed()
    {
        var tag = Guid.NewGuid().ToString("N")[..4];
        // An owner of an account of the user's department, listed again once every filter is cleared.
        var owner = await Screen.AddAsync(_backend, "namedparty", new { firstName = "Olga", lastName = "Owned" + tag, statusId = 1, address = new { city = "Ames" } });
        var account = await Screen.AddAsync(_backend, "account", new { shortName = "OWNED" + tag, departmentId = 1 });
        await Screen.AddAsync(_backend, "owner", new { accountId = account, ownerPartyId = owner, ownership = 100 });
        using var ctx = new AppTestContext(_backend);
        var screen = Screen.Render<Parties>(ctx);
        screen.Click("Add Party");
        screen.Wait(() => Assert.Contains("Create Party", screen.Page.Markup));

        // Saving the empty form shows the short name message.
        screen.Click("Save and Close");
        screen.Wait(() => Assert.Contains("Short Name is required", screen.Page.Markup));

        screen.Set("#FirstName", "Rosa");
        screen.Set("#LastName", "Quill" + tag);
        screen.Set("#short-name", "quill" + tag);
        screen.Set("#address-city", "Nevada" + tag);
        screen.Choose("#country", "United States");
        // The short name's uniqueness is checked through the API; its message goes once the answer is in.
        screen.Wait(() => Assert.DoesNotContain("Short Name is required", screen.Page.Markup));
        screen.Click("Save and Close");
        // The grid lists the party as last name, first name.
        screen.Wait(() => Assert.Contains(screen.Page.FindAll(".k-grid tbody tr"), r => r.TextContent.Contains($"Quill{tag}, Rosa")));

        // The name and address column filters find it.
        foreach (var (column, text) in new[] { ("Party Name", "Quill" + tag), ("Address", $"Nevada{tag}, United States") })
        {
            // Opens the column's filter menu; after each filter exactly one row must match the new
            // party.
            screen.Wait(() => screen.Page.FindAll(".k-grid th").First(th => th.TextContent.Contains(column)).QuerySelector(".k-grid-filter")!.Click());
            // The address filter text is the city and the country name as the grid shows them.
            screen.Set(".k-filter-menu input", text);
            screen.Click("Filter");
            screen.Wait(() => Assert.Single(screen.Page.FindAll(".k-grid tbody tr"), r => r.TextContent.Contains($"Quill{tag}, Rosa")));
        }
        screen.Wait(() => screen.Page.FindAll("a").First(a => a.TextContent.Trim() == "Clear Filters").Click());
        // With the filters gone, the owner party made through the API is listed again.
        screen.Wait(() => Assert.Contains(screen.Page.FindAll(".k-grid tbody tr"), r => r.TextContent.Contains($"Owned{tag}, Olga")));
    }
}
