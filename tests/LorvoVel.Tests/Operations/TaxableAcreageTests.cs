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
        var account = await Api.CreateAsync(_backend, "account", new { shortName = "ELM TRUST", departmentId = 1 });
        var farm = await Api.CreateAsync(_backend, "farm", new { accountId = account, shortName = "ELM40", statusId = 1, stateId = 16 });
        await Api.CreateAsync(_backend, "taxableacreage", new { accountId = account, farmId = farm, parcelNumber = "07-22-300-001", numberOfAcres = 40, stateId = 16 });

        using var ctx = new AppTestContext(_backend);
        var page = Screen.Render<TaxableAcreageList>(ctx);
        page.WaitForAssertion(() => Assert.Contains("07-22-300-001", page.Markup));
        Assert.Contains("ELM TRUST", page.Markup);
        Assert.Contains("Iowa", page.Markup);
    }
}
