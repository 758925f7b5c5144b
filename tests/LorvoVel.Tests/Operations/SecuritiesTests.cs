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
        await Screen.AddAsync(_backend, "security", new { name = "Soybeans 2025", departmentId = 1, typeId = 3, cropYear = 2025, unitPrice = 11.5 });

        using var ctx = new AppTestContext(_backend);
        var screen = Screen.Render<SecurityList>(ctx);
        screen.Wait(() => Assert.Contains(screen.Page.FindAll(".k-grid tbody tr"), r => r.TextContent.Contains("Soybeans 2025") && r.TextContent.Contains("Grain")));

        screen.Click("Add Security");
        screen.Click("Save and Close");
        screen.Wait(() => Assert.Contains("Security Name is required", screen.Page.Markup));
    }
}
