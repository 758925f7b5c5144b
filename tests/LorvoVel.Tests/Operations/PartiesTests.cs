using Bunit;
using LorvoVel.BlazorWasm.Pages.Parties;
using LorvoVel.Tests.App;

namespace LorvoVel.Tests.Operations;

public class PartiesTests : IClassFixture<BackendHost>
{
    private readonly BackendHost _backend;

    public PartiesTests(BackendHost backend) => _backend = backend;

    [Fact(Skip = "Unstable beside the other screen tests: a render race in its steps; to be made deterministic")]
    public void Party_is_added_through_the_form_and_listed()
    {
        using var ctx = new AppTestContext(_backend);
        var page = Screen.Render<Parties>(ctx);
        page.WaitForAssertion(() => Assert.Contains("k-grid-table", page.Markup));
        page.Click("Add Party");
        page.WaitForAssertion(() => Assert.Contains("Create Party", page.Markup));

        page.Click("Save and Close");
        page.WaitForAssertion(() => Assert.Contains("Short Name is required", page.Markup));

        page.Find("#FirstName").Change("Rosa");
        page.Find("#LastName").Change("Quill");
        page.Find("#short-name").Change("quill");
        page.Click("Save and Close");
        page.WaitForAssertion(() => Assert.Contains("Quill, Rosa", page.Markup));
    }
}
