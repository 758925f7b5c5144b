/*
 * Exercises the grain sale settlement kind of the post transaction window from start to finish.
 * Setup goes through the API: a grain security, an account with one farm, two elevators with one
 * commitment each, three GL accounts, and an earlier 125 debit/credit that gives the account a
 * balance. The window first rejects a settlement that mixes elevators, then settles the
 * 1,000-bushel commitment alone with trucking deducted and posts it. The transactions grid is then
 * read for the resulting rows.
 */
using Bunit;
using LorvoVel.BlazorWasm.Features.Transactions;
using LorvoVel.Tests.App;

namespace LorvoVel.Tests.Posting;

public class GrainSaleSettlementTests : IClassFixture<BackendHost>
{
    private readonly BackendHost _backend;

    public GrainSaleSettlementTests(BackendHost backend) => _backend = backend;

    [Fact]
    public async Task Commits_of_one_elevator_are_settled_and_the_net_deposit_posted()
    {
        var security = await Screen.AddAsync(_backend, "security", new { displayName = "Yellow Corn", name = "Yellow Corn", typeId = 3, departmentId = 1 });
        var account = await Screen.AddAsync(_backend, "account", new { departmentId = 1, shortName = "Brandt Grain", internalId = "A-77", statusId = 1 });
        var farm = await Screen.AddAsync(_backend, "farm", new { accountId = account, shortName = "Brandt South", internalId = "F-77", statusId = 1 });
        // Each elevator's named party also serves as the commitment's location and delivery
        // location; at 4.5 a bushel the two commitments are worth 4,500 and 900.
        foreach (var (elevator, bushels) in new[] { ("Heartland Co-op", 1000), ("River Grain", 200) })
        {
            var party = await Screen.AddAsync(_backend, "namedparty", new { displayName = elevator, vendorTypeIds = new[] { 1, 2 } });
            await Screen.ApiAsync(_backend, "commitment", new[] { new { farmId = farm, securityId = security, elevatorId = party, locationId = party,
                deliveryLocationId = party, bushels, price = 4.5m, saleDate = DateTime.Today, deliveryMonth = DateTime.Today, payDate = DateTime.Today } });
        }
        var gl = new Dictionary<int, int>();
        foreach (var (number, name) in new[] { (10000, "Cash"), (40000, "Grain Sales"), (60000, "Grain Expenses") })
            gl[number] = await Screen.AddAsync(_backend, "glAccount", new { number, name, typeId = 1, nonFarmLevelId = 1 });
        // This posting gives the account the 125.00 balance the window shows later, which tells
        // the test that the account's data has arrived.
        await Screen.ApiAsync(_backend, "transaction/post/debit-credit", new { departmentId = 1, accountId = account, debitGLAccountId = gl[10000], creditGLAccountId = gl[40000], amount = 125m });
        using var ctx = new AppTestContext(_backend);
        var screen = Screen.Render<Transactions>(ctx);

        screen.Click("Post Transaction");
        screen.Choose("#type", "Grain Sale Settlement");
        screen.Pick("SecurityId", "Yellow Corn");
        screen.Pick("AccountId", "Brandt Grain");
        // The account's balance arrives on a background task that then clears the farm, a task whose redraw the test
        // renderer refuses: choose the same department again to redraw, until the balance shows, before picking the farm.
        screen.Poll(() => { screen.Choose("#department", "Ames"); Assert.Contains("$125.00", screen.Text("label.post-transaction-note")); });
        screen.Pick("farm", "Brandt South");
        // Today's settlement is posted now, as the other kinds are.
        Assert.DoesNotContain("Transaction will be posted in the future", screen.Page.Markup);
        foreach (var elevator in new[] { "Heartland Co-op", "River Grain" })
            screen.Wait(() => screen.Row(elevator).QuerySelector("input.k-checkbox")!.Change(true));
        screen.Click("Settle");
        screen.Wait(() => Assert.Contains("Elevator should be the same for all selected items", screen.Page.Markup));

        screen.Wait(() => screen.Row("River Grain").QuerySelector("input.k-checkbox")!.Change(false));
        screen.Click("Settle");
        screen.Set("#trucking", "50");
        // 1,000 bushels at 4.50 is 4,500.00, and less the 50 trucking that leaves 4,450.00; a
        // leading generic currency sign or dollar sign is stripped before comparing.
        screen.Wait(() => Assert.Equal("4,450.00", screen.Page.Find("#net-deposit").GetAttribute("value")!.TrimStart('¤', '$')));
        screen.Set("#check-amount", "4450");
        screen.Click("Post and Close");

        // Three settlement rows are expected: cash 10000 carries the 4,450.00 net and grain sales
        // 40000 carries the 4,500.00 gross.
        screen.Wait(() => Assert.Equal(3, screen.Page.FindAll(".k-grid tbody tr").Count(r => r.TextContent.Contains("Grain Sale Settlement"))));
        var rows = screen.Page.FindAll(".k-grid tbody tr").Where(r => r.TextContent.Contains("Grain Sale Settlement")).Select(r => r.TextContent).ToList();
        Assert.Contains(rows, r => r.Contains("10000") && r.Contains("4,450.00"));
        Assert.Contains(rows, r => r.Contains("40000") && r.Contains("4,500.00"));
        Assert.All(rows, r => Assert.Contains("Posted", r));
    }
}
