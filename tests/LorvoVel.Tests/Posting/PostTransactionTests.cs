/*
 * Posts a plain debit/credit transaction through the window of the Transactions page. An empty
 * post first shows the account-required message; then the account, amount, both GL accounts and a
 * description code are filled and posted. The grid is then read for both GL accounts, the account
 * and the description, which appears in the markup as a title attribute.
 */
using LorvoVel.BlazorWasm.Features.Transactions;
using LorvoVel.Tests.App;

namespace LorvoVel.Tests.Posting;

public class PostTransactionTests : IClassFixture<BackendHost>
{
    private readonly BackendHost _backend;

    public PostTransactionTests(BackendHost backend) => _backend = backend;

    [Fact]
    public async Task Debit_credit_posted_from_the_window_shows_in_transactions()
    {
        await Screen.AddAsync(_backend, "account", new { departmentId = 1, shortName = "Hollis Farm", statusId = 1 });
        await Screen.AddAsync(_backend, "glAccount", new { number = 10000, name = "Cash", typeId = 1, nonFarmLevelId = 1 });
        await Screen.AddAsync(_backend, "glAccount", new { number = 41000, name = "Cash Rent", typeId = 3, nonFarmLevelId = 3 });
        using var ctx = new AppTestContext(_backend);
        var screen = Screen.Render<Transactions>(ctx);

        screen.Click("Post Transaction");
        screen.Click("Post and Close");
        screen.Wait(() => Assert.Contains("Post Transaction Account is required.", screen.Text(".k-window")));

        screen.Pick("AccountId", "Hollis Farm");
        // The amount is typed with a single decimal; each GL account is picked by the text of its
        // suggestion, number and name together.
        screen.Set("#amount", "125.5");
        screen.Pick("DebitGLAccountId", "10000 Cash");
        screen.Pick("CreditGLAccountId", "41000 Cash Rent");
        // A description code of the Credit/Debit posting type fills the description.
        screen.Choose("#description", "HOUSE RENT");
        screen.Click("Post and Close");

        screen.Wait(() => Assert.Contains("41000 Cash Rent", screen.Text(".k-grid")));
        Assert.Contains("title=\"HOUSE RENT\"", screen.Page.Markup);
        Assert.Contains("10000 Cash", screen.Text(".k-grid"));
        Assert.Contains("Hollis Farm", screen.Text(".k-grid"));
    }
}
