/*
 * Seeds an account, farm and taxable acreage through the API, renders the acreage list and waits
 * for a grid row that shows the parcel number together with the account's short name and the state
 * name.
 */
using Bunit;
using LorvoVel.BlazorWasm.Features.TaxableAcreages;
using LorvoVel.Tests.App;

namespace LorvoVel.Tests.Operations;

public class TaxableAcreageTests : IClassFixture<BackendHost>
{
    private readonly BackendHost _backend;

    public TaxableAcreageTests(BackendHost backend) => _backend = backend;

    [Fact]
    public async Task Taxable_acreage_of_the_users_department_is_listed_with_its_account()
    {
        var account = await Screen.AddAsync(_backend, "account", new { shortName = "ELM TRUST", departmentId = 1 });
        var farm = await Screen.AddAsync(_backend, "farm", new { accountId = account, shortName = "ELM40", statusId = 1, stateId = 16 });
        await Screen.AddAsync(_backend, "taxableacreage", new { accountId = account, farmId = farm, parcelNumber = "07-22-300-001", numberOfAcres = 40, stateId = 16 });

        using var ctx = new AppTestContext(_backend);
        var screen = Screen.Render<TaxableAcreageList>(ctx);
        screen.Wait(() => Assert.Contains(screen.Page.FindAll(".k-grid tbody tr"),
            r => r.TextContent.Contains("07-22-300-001") && r.TextContent.Contains("ELM TRUST") && r.TextContent.Contains("Iowa")));
    }
}
