/*
 * Posts four more transaction kinds through the window of the Transactions page, with one test
 * class for each: owner distributions split by ownership, patronage, money market interest and a
 * tax bill payment. Each test first creates its accounts, parties and GL accounts through Screen's
 * API helpers. It then opens the window, chooses the kind, fills what that kind asks for and
 * posts. Finally it counts the rows the transactions grid shows for that kind.
 */
using Bunit;
using LorvoVel.BlazorWasm.Features.Transactions;
using LorvoVel.Tests.App;

namespace LorvoVel.Tests.Posting;

// One class per kind: each posts into a Backend of its own, so the transactions grid's first page holds its rows.
public class OwnerDistributionTests : IClassFixture<BackendHost>
{
    private readonly BackendHost _backend;

    public OwnerDistributionTests(BackendHost backend) => _backend = backend;

    [Fact]
    public async Task Owner_distribution_is_split_by_ownership_and_posted_to_each_owner()
    {
        var account = await Screen.AddAsync(_backend, "account", new { departmentId = 1, shortName = "Lindqvist Acres", statusId = 1 });
        // Two owners hold 60 and 40 percent, so a 1,000 distribution should split into 600 and
        // 400; each owner's party is created inside the initializer and awaited before the owner
        // is added.
        foreach (var (name, share) in new[] { ("Ann", 60), ("Bo", 40) })
            await Screen.AddAsync(_backend, "owner", new
            {
                accountId = account, ownership = share,
                ownerPartyId = await Screen.AddAsync(_backend, "namedparty", new { firstName = name, lastName = "Lindqvist" })
            });
        await Screen.AddAsync(_backend, "glAccount", new { number = 10000, name = "Cash", typeId = 1, nonFarmLevelId = 1 });
        using var ctx = new AppTestContext(_backend);
        var screen = Screen.Render<Transactions>(ctx);

        screen.Click("Post Transaction");
        screen.Choose("#type", "Owner Distributions");
        screen.Click("Post and Close");
        screen.Wait(() => Assert.Contains("Post Transaction Account is required.", screen.Text(".k-window")));

        screen.Pick("AccountId", "Lindqvist Acres");
        screen.Set("#amount", "1000");
        // Calculate is clicked again on every retry until the 600.00 share appears in the window's
        // grid.
        screen.Poll(() =>
        {
            screen.Page.FindAll("button").First(b => b.TextContent.Trim() == "Calculate").Click();
            Assert.Contains("600.00", screen.Text(".k-window .k-grid tbody"));
        });
        screen.Click("Post and Close");

        // Four rows are expected for the kind, with credits of 600.00 and 400.00 among them, one
        // for each owner's share.
        screen.Wait(() => Assert.Equal(4, screen.Page.FindAll(".k-grid tbody tr").Count(r => r.TextContent.Contains("Owner Distributions"))));
        Assert.Contains(screen.Page.FindAll(".k-grid tbody tr"), r => r.TextContent.Contains("Credit") && r.TextContent.Contains("600.00"));
        Assert.Contains(screen.Page.FindAll(".k-grid tbody tr"), r => r.TextContent.Contains("Credit") && r.TextContent.Contains("400.00"));
    }
}

public class PatronageTests : IClassFixture<BackendHost>
{
    private readonly BackendHost _backend;

    public PatronageTests(BackendHost backend) => _backend = backend;

    [Fact]
    public async Task Patronage_is_posted_to_cash_and_the_patronage_refunds()
    {
        var account = await Screen.AddAsync(_backend, "account", new { departmentId = 1, shortName = "Okafor Farms", statusId = 1 });
        await Screen.AddAsync(_backend, "farm", new { accountId = account, shortName = "Okafor North", statusId = 1 });
        // No GL account is picked in the window, yet the posted rows name 10000 and 31500, so
        // these accounts must exist before posting.
        foreach (var (number, name) in new[] { (10000, "Cash"), (15000, "CO-OP Stock"), (31500, "Refunds on Grain"), (31502, "Refunds on Supplies") })
            await Screen.AddAsync(_backend, "glAccount", new { number, name, typeId = 1, nonFarmLevelId = 1 });
        using var ctx = new AppTestContext(_backend);
        var screen = Screen.Render<Transactions>(ctx);

        screen.Click("Post Transaction");
        screen.Choose("#type", "Patronage");
        screen.Pick("AccountId", "Okafor Farms");
        screen.Click("Post and Close");
        screen.Wait(() => Assert.Contains("Post Transaction Farm is required.", screen.Text(".k-window")));

        screen.Pick("farm", "Okafor North");
        // The amount boxes are addressed by position; the first and third get 120, which come back
        // as a 120.00 debit to 10000 and a 120.00 credit to 31500.
        screen.Wait(() => screen.Page.FindAll("input.amount")[0].Change("120"));
        screen.Wait(() => screen.Page.FindAll("input.amount")[2].Change("120"));
        screen.Click("Post and Close");

        screen.Wait(() => Assert.Equal(2, screen.Page.FindAll(".k-grid tbody tr").Count(r => r.TextContent.Contains("Patronage"))));
        var rows = screen.Page.FindAll(".k-grid tbody tr").Where(r => r.TextContent.Contains("Patronage")).Select(r => r.TextContent).ToList();
        Assert.Contains(rows, r => r.Contains("Debit") && r.Contains("10000") && r.Contains("120.00"));
        Assert.Contains(rows, r => r.Contains("Credit") && r.Contains("31500") && r.Contains("120.00"));
    }
}

public class MoneyMarketInterestTests : IClassFixture<BackendHost>
{
    private readonly BackendHost _backend;

    public MoneyMarketInterestTests(BackendHost backend) => _backend = backend;

    [Fact]
    public async Task Interest_is_calculated_from_the_rate_factors_and_posted_as_received()
    {
        var account = await Screen.AddAsync(_backend, "account", new { departmentId = 1, shortName = "Vance Holdings", statusId = 1 });
        var cash = await Screen.AddAsync(_backend, "glAccount", new { number = 10000, name = "Cash", typeId = 1, nonFarmLevelId = 1 });
        var fund = await Screen.AddAsync(_backend, "glAccount", new { number = 12000, name = "Money Market", typeId = 1, nonFarmLevelId = 1 });
        var income = await Screen.AddAsync(_backend, "glAccount", new { number = 42000, name = "Interest Income", typeId = 3, nonFarmLevelId = 3 });
        var security = await Screen.AddAsync(_backend, "security", new { name = "Prairie Money Fund", typeId = 1, departmentId = 1, glAccountId = fund, incomeGLAccountId = income });
        // Moves 10,000 into the money market GL account ten days back, so the fund holds a balance
        // over the three days the rates cover; status 1 is passed as it is.
        await Screen.ApiAsync(_backend, "transaction/post/debit-credit", new
        {
            departmentId = 1, accountId = account, debitGLAccountId = fund, creditGLAccountId = cash, amount = 10000m,
            effectiveDate = DateTime.Today.AddDays(-10).ToString("yyyy-MM-dd"), transactionStatusId = 1
        });
        // Three daily factors of 0.0001 for the last three days: on the 10,000 balance each day
        // earns 1.00, so 3.00 for the period, and against the 3.30 entered below the grid shows
        // the 0.30 difference.
        await Screen.ApiAsync(_backend, "InterestRate", Enumerable.Range(1, 3)
            .Select(d => new { day = DateTime.Today.AddDays(-d).ToString("yyyy-MM-dd"), factor = 0.0001m, securityId = security }));
        using var ctx = new AppTestContext(_backend);
        var screen = Screen.Render<Transactions>(ctx);

        screen.Click("Post Transaction");
        screen.Choose("#type", "Money Market Interest");
        screen.Choose("#security", "Prairie Money Fund");
        // The dates fill in once the security is chosen; the test waits for date-to to read
        // yesterday before entering the actual interest.
        screen.Wait(() => Assert.Equal(DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"), screen.Page.Find("#dateTo").GetAttribute("value")));
        screen.Set("#actual-interest", "3.30");
        // One click: each click asks the Backend again, and repeated clicks pile up requests faster than they are answered.
        screen.Click("Calculate Interest");
        screen.Wait(() => Assert.Contains("3.00", screen.Text(".k-window .k-grid tbody")));
        Assert.Contains("0.30", screen.Text(".k-window .k-grid tbody"));
        screen.Click("Post and Close");

        // Two rows post, and the 3.30 actual amount goes to the income account 42000.
        screen.Wait(() => Assert.Equal(2, screen.Page.FindAll(".k-grid tbody tr").Count(r => r.TextContent.Contains("Money Market Interest"))));
        Assert.Contains(screen.Page.FindAll(".k-grid tbody tr"), r => r.TextContent.Contains("42000") && r.TextContent.Contains("3.30"));
    }
}

public class TaxBillPaymentTests : IClassFixture<BackendHost>
{
    private readonly BackendHost _backend;

    public TaxBillPaymentTests(BackendHost backend) => _backend = backend;

    [Fact]
    public async Task Chosen_tax_bill_is_paid_to_the_county()
    {
        var account = await Screen.AddAsync(_backend, "account", new { departmentId = 1, shortName = "Haugen Land", statusId = 1 });
        var farm = await Screen.AddAsync(_backend, "farm", new { accountId = account, shortName = "Haugen East", statusId = 1 });
        var county = await Screen.AddAsync(_backend, "namedparty", new { orgName = "Story County Treasurer" });
        // stateId 16 and 80 acres are passed as they are; the bill created next falls in the
        // current tax year and is due in 20 days.
        var acreage = await Screen.AddAsync(_backend, "taxableacreage", new { accountId = account, farmId = farm, countyPartyId = county, stateId = 16, numberOfAcres = 80 });
        await Screen.AddAsync(_backend, "taxbill", new
        {
            taxableAcreageId = acreage, departmentId = 1, taxYear = DateTime.Today.Year, amountDue = 812.40m, dateDue = DateTime.Today.AddDays(20).ToString("yyyy-MM-dd")
        });
        foreach (var (number, name) in new[] { (10000, "Cash"), (60500, "Real Estate Taxes") })
            await Screen.AddAsync(_backend, "glAccount", new { number, name, typeId = 1, nonFarmLevelId = 1 });
        using var ctx = new AppTestContext(_backend);
        var screen = Screen.Render<Transactions>(ctx);

        screen.Click("Post Transaction");
        screen.Choose("#type", "Tax Bill Payment");
        screen.Pick("CountyPartyId", "Story County Treasurer");
        // Bill rows appear only after the county is picked, so the checkbox on the farm's row is
        // set under Wait.
        screen.Wait(() => screen.Page.FindAll(".k-window .k-grid tbody tr").First(r => r.TextContent.Contains("Haugen East")).QuerySelector("input.k-checkbox")!.Change(true));
        screen.Wait(() => Assert.Contains("812.40", screen.Text(".k-window .k-grid")));
        // A description code of the Tax Bill posting type.
        screen.Choose("#description", "Year in Full");
        screen.Click("Post and Close");

        // Two rows post, one to 60500 under the account's short name; the chosen description code
        // shows in the grid's markup as a title attribute.
        screen.Wait(() => Assert.Equal(2, screen.Page.FindAll(".k-grid tbody tr").Count(r => r.TextContent.Contains("Tax Bill Payment"))));
        Assert.Contains(screen.Page.FindAll(".k-grid tbody tr"), r => r.TextContent.Contains("60500") && r.TextContent.Contains("Haugen Land"));
        Assert.Contains("title=\"Year in Full\"", screen.Page.Markup);
    }
}
