/*
 * Covers the budget list screen against one Backend shared by the whole class. It seeds accounts,
 * farms, GL accounts, securities and budgets through `Screen`'s API helpers, then drives the page
 * with `Screen`'s pick, click and wait steps. Because the data is shared, each test tags its names
 * with a random six-character string and finds its rows by that tag. One test edits a crop income
 * price, saves it, and checks that the price reloads and that an unsaved edit stays with its year.
 * The other edits an existing budget line, adds a line for a GL account that has no budget, and
 * confirms both.
 */
using AngleSharp.Dom;
using Bunit;
using LorvoVel.BlazorWasm.Features.Budgeting;
using LorvoVel.Tests.App;

namespace LorvoVel.Tests.Balancing;

/// <summary>
/// `IClassFixture` makes xUnit create one `BackendHost` and hand it to every test in this class.
/// </summary>
public class BudgetingTests : IClassFixture<BackendHost>
{
    private readonly BackendHost _backend;

    public BudgetingTests(BackendHost backend) => _backend = backend;

    [Fact]
    public async Task Created_budget_shows_in_the_grid_and_its_crop_income_is_modified()
    {
        // A random tag of six hex characters keeps these records apart from those of the class's
        // other test on the same Backend.
        var tag = Guid.NewGuid().ToString("N")[..6];
        var year = DateTime.Today.Year + 1;   // the page's default: the year after the processing date
        var account = await Screen.AddAsync(_backend, "account", new { shortName = $"Acct {tag}", internalId = $"A-{tag}", departmentId = 1, statusId = 1 });
        var farm = await Screen.AddAsync(_backend, "farm", new { shortName = $"North {tag}", farmName = $"North {tag}", internalId = $"F-{tag}", accountId = account });
        await Screen.AddAsync(_backend, "glAccount", new { number = 5100, name = $"Seed {tag}", typeId = 4, statementLineId = 2 });
        var security = await Screen.AddAsync(_backend, "security", new { name = $"Corn {tag}", typeId = 3, departmentId = 1, unitPrice = 4.5m });
        await Screen.ApiAsync(_backend, "yieldProjection", new[] { new { accountId = account, farmId = farm, securityId = security, acres = 100m, estimatedYield = 150m, ownerPercent = 50m } });
        // Creates the department's budgets for the year before the page opens, so the seeded GL
        // account already has a line.
        await Screen.ApiAsync(_backend, "budgeting/budget", new { departmentId = 1, budgetYear = year });
        using var ctx = new AppTestContext(_backend);
        var screen = Screen.Render<BudgetList>(ctx);
        screen.Wait(() => Assert.NotEmpty(screen.Page.FindAll(".summary-item")));   // the page's filters are set up

        // Picking the account loads its budget lines into the grid.
        screen.Pick("account", $"Acct {tag}");
        screen.Wait(() => Assert.Contains($"Seed {tag}", screen.Text(".k-grid")));

        screen.Pick("farm", $"North {tag}");
        screen.Click("Modify Existing Budget - Crop Income");
        // 7,500 is 100 acres times a yield of 150 times the 50 percent owner share seeded above.
        screen.Wait(() => Assert.Contains("7,500.000", screen.Text(".k-window .k-grid")));
        // Clicking the cell that shows the 4.5 unit price opens its editor.
        screen.Wait(() => screen.Page.FindAll(".k-window .k-grid td").First(td => td.TextContent.Contains("4.5000")).Click());
        screen.Set(".k-window .k-grid .k-numerictextbox", "5.25");
        // Leaving the cell ends the edit, so Update sends the new price.
        screen.Wait(() => screen.Page.FindAll(".k-window .k-grid td").First(td => td.QuerySelector("input") != null).FocusOut());
        screen.Click("Update");
        screen.Wait(() => Assert.Contains("Budgets saved", screen.Page.Markup));

        // Closes the window through its title-bar action, so reopening it reads the saved price
        // afresh.
        screen.Wait(() => screen.Page.Find(".k-window-actions button").Click());
        screen.Click("Modify Existing Budget - Crop Income");
        screen.Wait(() => Assert.Contains("5.2500", screen.Text(".k-window .k-grid")));

        // An edit not saved yet stays with its year: the next year shows its own price.
        screen.Wait(() => screen.Page.FindAll(".k-window .k-grid td").First(td => td.TextContent.Contains("5.2500")).Click());
        screen.Set(".k-window .k-grid .k-numerictextbox", "6.75");
        screen.Wait(() => screen.Page.FindAll(".k-window .k-grid td").First(td => td.QuerySelector("input") != null).FocusOut());
        screen.Wait(() => Assert.Contains("6.7500", screen.Text(".k-window .k-grid")));
        // Moving the window to the following year shows that year's own 4.5 price, not the unsaved
        // 6.75.
        screen.Set(".k-window input#budgetYear", (year + 1).ToString());
        screen.Wait(() => Assert.Contains("4.5000", screen.Text(".k-window .k-grid")));
        Assert.DoesNotContain("6.7500", screen.Text(".k-window .k-grid"));
    }

    // An edited line is updated and a line of a GL account without a budget (List All GLs, here one with no statement line) is added.
    [Fact]
    public async Task Grid_updates_an_existing_budget_line_and_adds_a_missing_one()
    {
        var tag = Guid.NewGuid().ToString("N")[..6];
        // Seed's GL account exists when the budget is created below, so it gets a line; Fuel's is
        // added afterwards, so it has none.
        await Screen.AddAsync(_backend, "account", new { shortName = $"Acct {tag}", internalId = $"A-{tag}", departmentId = 1, statusId = 1 });
        await Screen.AddAsync(_backend, "glAccount", new { number = 5200, name = $"Seed {tag}", typeId = 4, statementLineId = 2 });
        await Screen.ApiAsync(_backend, "budgeting/budget", new { departmentId = 1, budgetYear = DateTime.Today.Year + 1 });
        await Screen.AddAsync(_backend, "glAccount", new { number = 5300, name = $"Fuel {tag}", typeId = 4 });
        using var ctx = new AppTestContext(_backend);
        var screen = Screen.Render<BudgetList>(ctx);
        screen.Wait(() => Assert.NotEmpty(screen.Page.FindAll(".summary-item")));   // the page's filters are set up
        screen.Pick("account", $"Acct {tag}");
        screen.Wait(() => Assert.Contains($"Seed {tag}", screen.Text(".k-grid")));
        // Without List All GLs, the grid shows only GL accounts that already have a budget line.
        Assert.DoesNotContain($"Fuel {tag}", screen.Text(".k-grid"));
        screen.Wait(() => screen.Page.Find("#RealEstate").Change(true));   // List All GLs
        screen.Wait(() => Assert.Contains($"Fuel {tag}", screen.Text(".k-grid")));

        foreach (var (name, amount) in new[] { ($"Seed {tag}", "120"), ($"Fuel {tag}", "80") })
        {
            // The row is looked up afresh on each call, since the grid redraws its rows and old
            // elements go stale; the amount is in the last cell.
            IElement Cell() => screen.Page.FindAll(".k-grid tbody tr").First(tr => tr.TextContent.Contains(name)).QuerySelectorAll("td").Last();
            // A click that lands while the rows are read again opens no editor: click until one is open.
            screen.Wait(() =>
            {
                // A click opens the editor only when none is open yet, so a retry does not close
                // an editor opened by an earlier try.
                if (Cell().QuerySelector("input") == null) Cell().Click();
                Cell().QuerySelector("input")!.Change(amount);
                Cell().FocusOut();
            });
        }
        screen.Click("Confirm");
        screen.Wait(() => Assert.Contains("Budgets saved", screen.Page.Markup));

        // After saving, both the updated Seed line and the newly added Fuel line show their
        // amounts in the reloaded grid.
        screen.Wait(() => Assert.Contains("120.00", screen.Page.FindAll(".k-grid tbody tr").First(tr => tr.TextContent.Contains($"Seed {tag}")).TextContent));
        screen.Wait(() => Assert.Contains("80.00", screen.Page.FindAll(".k-grid tbody tr").First(tr => tr.TextContent.Contains($"Fuel {tag}")).TextContent));
    }
}
