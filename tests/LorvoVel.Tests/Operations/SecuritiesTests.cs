using Bunit;
using LorvoVel.BlazorWasm.Features.Securities.Views;
using LorvoVel.Tests.App;

namespace LorvoVel.Tests.Operations;

public class SecuritiesTests : IClassFixture<BackendHost>
{
    private readonly BackendHost _backend;

    public SecuritiesTests(BackendHost backend) => _backend = backend;

    [Fact]
    public async Task Security_is_listed_and_the_add_form_requires_a_name()
    {
        await Api.CreateAsync(_backend, "security", new { name = "Soybeans 2025", departmentId = 1, typeId = 3, cropYear = 2025, unitPrice = 11.5 });

        using var ctx = new AppTestContext(_backend);
        var page = Screen.Render<SecurityList>(ctx);
        page.WaitForAssertion(() => Assert.Contains("Soybeans 2025", page.Markup));
        Assert.Contains("Grain", page.Markup);

        page.Click("Add Security");
        page.WaitForAssertion(() => Assert.Contains("Save and Close", page.Markup));
        page.Click("Save and Close");
        page.WaitForAssertion(() => Assert.Contains("Security Name is required", page.Markup));
    }
}
