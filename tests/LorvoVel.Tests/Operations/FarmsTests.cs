/*
 * Renders the farm list against the shared backend, opens the edit form from a farm row's Edit
 * action, changes the short name and waits for the grid to list the new one. The farm is made
 * through the API with a random uppercase tag so its row is unique.
 */
using Bunit;
using LorvoVel.BlazorWasm.Features.Farms;
using LorvoVel.Tests.App;

namespace LorvoVel.Tests.Operations;

public class FarmsTests : IClassFixture<BackendHost>
{
    private readonly BackendHost _backend;

    public FarmsTests(BackendHost backend) => _backend = backend;

    [Fact]
    public async Task Farm_is_listed_and_its_short_name_changed_through_the_edit_form()
    {
        var tag = Guid.NewGuid().ToString("N")[..4].ToUpperInvariant();
        var account = await Screen.AddAsync(_backend, "account", new { shortName = "HILL TRUST " + tag, departmentId = 1 });
        await Screen.AddAsync(_backend, "farm", new { accountId = account, farmName = "North 80", shortName = "N80" + tag, county = "Story", stateId = 16, statusId = 1,
            totalAcres = 80, tillableAcres = 76, farmClassId = 1, openReasonId = 1, dateOpened = "2024-01-02", totalValueDate = "2024-01-02" });

        using var ctx = new AppTestContext(_backend);
        var screen = Screen.Render<FarmList>(ctx);
        screen.RowAction("N80" + tag, "Edit");
        // The form shows the stored farm before it is changed.
        screen.Wait(() => Assert.Equal("N80" + tag, screen.Page.Find("#short-name").GetAttribute("value")));
        screen.Set("#short-name", "NE" + tag);
        screen.Click("Save Changes");
        // Success is seen only in the grid, which must show a row under the new short name after
        // Save Changes.
        screen.Wait(() => Assert.Contains(screen.Page.FindAll(".k-grid tbody tr"), r => r.TextContent.Contains("NE" + tag)));
    }
}
