using Bunit;
using LorvoVel.BlazorWasm.Pages.Parties;
using LorvoVel.Tests.App;

namespace LorvoVel.Tests.Operations;

public class PartiesTests : IClassFixture<BackendHost>
{
    private readonly BackendHost _backend;

    public PartiesTests(BackendHost backend) => _backend = backend;

    [Fact]
    public void Party_is_added_through_the_form_and_listed()
    {
        var tag = Guid.NewGuid().ToString("N")[..4];
        using var ctx = new AppTestContext(_backend);
        var screen = Screen.Render<Parties>(ctx);
        screen.Click("Add Party");
        screen.Wait(() => Assert.Contains("Create Party", screen.Page.Markup));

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
        screen.Wait(() => Assert.Contains(screen.Page.FindAll(".k-grid tbody tr"), r => r.TextContent.Contains($"Quill{tag}, Rosa")));

        // The name and address column filters find it.
        foreach (var (column, text) in new[] { ("Party Name", "Quill" + tag), ("Address", $"Nevada{tag}, United States") })
        {
            screen.Wait(() => screen.Page.FindAll(".k-grid th").First(th => th.TextContent.Contains(column)).QuerySelector(".k-grid-filter")!.Click());
            screen.Set(".k-filter-menu input", text);
            screen.Click("Filter");
            screen.Wait(() => Assert.Single(screen.Page.FindAll(".k-grid tbody tr"), r => r.TextContent.Contains($"Quill{tag}, Rosa")));
        }
    }
}
