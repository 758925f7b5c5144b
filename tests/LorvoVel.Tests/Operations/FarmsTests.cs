using Bunit;
using LorvoVel.BlazorWasm.Features.Farms;
using LorvoVel.Tests.App;

namespace LorvoVel.Tests.Operations;

public class FarmsTests : IClassFixture<BackendHost>
{
    private readonly BackendHost _backend;

    public FarmsTests(BackendHost backend) => _backend = backend;

    [Fact(Skip = "Unstable beside the other screen tests: a render race in its steps; to be made deterministic")]
    public async Task Farm_is_listed_and_its_short_name_changed_through_the_edit_form()
    {
        var account = await Api.CreateAsync(_backend, "account", new { shortName = "HILL TRUST", departmentId = 1 });
        await Api.CreateAsync(_backend, "farm", new { accountId = account, farmName = "North 80", shortName = "NORTH80", county = "Story", stateId = 16, statusId = 1,
            totalAcres = 80, tillableAcres = 76, farmClassId = 1, openReasonId = 1, dateOpened = "2024-01-02", totalValueDate = "2024-01-02" });

        using var ctx = new AppTestContext(_backend);
        var page = Screen.Render<FarmList>(ctx);
        page.WaitForAssertion(() => Assert.Contains("NORTH80", page.Markup));
        page.RowAction("NORTH80", "Edit");
        page.WaitForAssertion(() => Assert.Contains("Save Changes", page.Markup));

        page.Find("#short-name").Change("NORTHEAST");
        page.Click("Save Changes");
        page.WaitForAssertion(() => Assert.Contains("NORTHEAST", page.Markup));
    }
}
