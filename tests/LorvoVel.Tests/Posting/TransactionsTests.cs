/*
 * Reverses and then suppresses a posted debit/credit transaction from its row in the Transactions
 * grid. The transaction is posted through the API before rendering, so the grid opens with it
 * shown as not reversed. Each row action opens a window; its totals fields are read as numbers and
 * compared, and then the window's button is clicked.
 */
using Bunit;
using LorvoVel.BlazorWasm.Features.Transactions;
using LorvoVel.Tests.App;

namespace LorvoVel.Tests.Posting;

public class TransactionsTests : IClassFixture<BackendHost>
{
    private readonly BackendHost _backend;

    public TransactionsTests(BackendHost backend) => _backend = backend;

    [Fact]
    public async Task Posted_transaction_is_reversed_then_suppressed_from_its_row()
    {
        var account = await Screen.AddAsync(_backend, "account", new { departmentId = 1, shortName = "Marsh Acres", statusId = 1 });
        var cash = await Screen.AddAsync(_backend, "glAccount", new { number = 10000, name = "Cash", typeId = 1, nonFarmLevelId = 1 });
        var rent = await Screen.AddAsync(_backend, "glAccount", new { number = 41000, name = "Cash Rent", typeId = 3, nonFarmLevelId = 3 });
        await Screen.ApiAsync(_backend, "transaction/post/debit-credit", new
        {
            departmentId = 1, accountId = account, debitGLAccountId = cash, creditGLAccountId = rent, amount = 300m,
            effectiveDate = DateTime.Today, transactionStatusId = 1, description = "March rent"
        });
        using var ctx = new AppTestContext(_backend);
        var screen = Screen.Render<Transactions>(ctx);
        screen.Wait(() => Assert.Contains("Not Reversed", screen.Text(".k-grid")));

        // The window reads the totals of the row's sequence: the debit and the credit of 300.
        decimal[] Totals() => new[] { "DebitTotal", "CreditTotal", "NumberOfTransactions" }
            .Select(field => decimal.Parse(screen.Page.Find("#" + field).GetAttribute("value")!)).ToArray();
        screen.RowAction("41000 Cash Rent", "Reverse");
        // Before the reversal the sequence holds one debit and one credit of 300, which is two
        // transactions.
        screen.Wait(() => Assert.Equal(new[] { 300m, 300m, 2m }, Totals()));
        screen.Click("Reverse");
        screen.Wait(() => Assert.DoesNotContain("Not Reversed", screen.Text(".k-grid")));
        Assert.Contains("Reversed", screen.Text(".k-grid"));

        screen.RowAction("41000 Cash Rent", "Suppress");
        // The sequence now holds the reversing entries too.
        screen.Wait(() => Assert.Equal(new[] { 600m, 600m, 4m }, Totals()));
        screen.Click("Suppress");
        // Suppressing closes the window; RowAction still reaches the row afterwards to open
        // Unsuppress, whose window is not acted on.
        screen.Wait(() => Assert.Empty(screen.Page.FindAll(".k-window")));
        screen.RowAction("41000 Cash Rent", "Unsuppress");
    }
}
