/*
 * UI flows for grain sales, driven through the rendered navigation menu against a live backend
 * shared by the class fixture. Each test first creates its own security, account and two farms
 * through the API, all named with a random tag so tests sharing the backend never meet each
 * other's rows. It then opens a menu entry, picks those records, fills and confirms the window and
 * waits for it to close. Finally it renders GrainSaleList and checks the quick view row of the
 * north farm against the numbers entered.
 */
using Bunit;
using LorvoVel.BlazorWasm.Features.GrainSales;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Tests.App;

namespace LorvoVel.Tests.Grain;

public class GrainTests : IClassFixture<BackendHost>
{
    private readonly BackendHost _backend;

    public GrainTests(BackendHost backend) => _backend = backend;

    /// <summary>
    /// A grain security and an account of the admin's department with two farms, made through the API.
    /// </summary>
    private async Task<(int Account, int Farm1, int Farm2, int Security, string Tag)> CreateFarmsAsync()
    {
        // Six hex characters of a new GUID keep the names unique on the shared backend; the same
        // tag is matched later by the pickers and row lookups.
        var tag = Guid.NewGuid().ToString("N")[..6];
        var security = await Screen.AddAsync(_backend, "security", new { displayName = $"Corn {tag}", name = $"Corn {tag}", typeId = 3, departmentId = 1 });
        var account = await Screen.AddAsync(_backend, "account", new { shortName = $"Acct {tag}", internalId = $"A-{tag}", departmentId = 1 });
        // Both farms belong to the new account, so picking that account in a window lists them as
        // rows.
        var farm1 = await Screen.AddAsync(_backend, "farm", new { shortName = $"North {tag}", farmName = $"North {tag}", internalId = $"F1-{tag}", accountId = account });
        var farm2 = await Screen.AddAsync(_backend, "farm", new { shortName = $"South {tag}", farmName = $"South {tag}", internalId = $"F2-{tag}", accountId = account });
        return (account, farm1, farm2, security, tag);
    }

    /// <summary>Opens a menu entry and picks the security, account and (where given) farm in the window it shows.</summary>
    private static void Open(Screen menu, string entry, string tag, bool farm = false)
    {
        menu.Menu(entry);
        menu.Pick("security", $"Corn {tag}");
        menu.Pick("account", $"Acct {tag}");
        // The farm is picked only for the windows that work on one farm; the projected yield and
        // add-commit windows show the account's farms as rows instead.
        if (farm) menu.Pick("farm", $"North {tag}");
    }

    /// <summary>
    /// Passes once no Kendo window is left in the markup, the sign that the confirm step saved and
    /// closed it.
    /// </summary>
    private static void Closed(Screen menu) => menu.Wait(() => Assert.Empty(menu.Page.FindAll(".k-window")));

    [Fact]
    public async Task Projected_yield_is_added_then_adjusted_from_the_menu_and_shows_in_the_grain_sales_quick_view()
    {
        var data = await CreateFarmsAsync();
        using var ctx = new AppTestContext(_backend);
        var menu = Screen.Render<NavMenu>(ctx);
        Open(menu, "Add/Adjust Projected Yield", data.Tag);
        // Owner %, acres and yield per acre of the north farm.
        foreach (var (input, value) in new[] { (0, "50"), (1, "100"), (2, "200") })
            menu.Wait(() => menu.Row($"North {data.Tag}").QuerySelectorAll("input")[input].Change(value));
        // With 50 %, 100 acres and 200 per acre entered, this saves the first projection.
        menu.Click("Add or Adjust");
        Closed(menu);

        // Opened again, the rows come from what was saved; only the changed row is sent.
        Open(menu, "Add/Adjust Projected Yield", data.Tag);
        // The saved acres come back formatted to three decimals, showing the window reloaded from
        // storage.
        menu.Wait(() => Assert.Equal("100.000", menu.Row($"North {data.Tag}").QuerySelectorAll("input")[1].GetAttribute("value")));
        // Raising acres to 120 makes the projection 120 × 200 × 50 % = 12,000 bushels, the figure
        // the quick view must show.
        menu.Wait(() => menu.Row($"North {data.Tag}").QuerySelectorAll("input")[1].Change("120"));
        menu.Click("Add or Adjust");
        Closed(menu);

        var list = Screen.Render<GrainSaleList>(ctx);
        list.Wait(() => Assert.Contains("12,000", list.Row($"North {data.Tag}").TextContent));
        // A cell reading exactly Projected marks the row's figure as a projection rather than
        // actual inventory.
        Assert.Contains(list.Row($"North {data.Tag}").QuerySelectorAll("td"), td => td.TextContent.Trim() == "Projected");
    }

    [Fact]
    public async Task Actual_inventory_is_added_then_adjusted_after_confirmation_from_the_menu()
    {
        var data = await CreateFarmsAsync();
        // Seeds a 10-acre projection for the north farm and, next, a named party to be picked as
        // the storage location.
        await Screen.ApiAsync(_backend, "yieldProjection", new[] { new { accountId = data.Account, farmId = data.Farm1, securityId = data.Security, acres = 10, estimatedYield = 10, ownerPercent = 100 } });
        await Screen.AddAsync(_backend, "namedparty", new { displayName = $"Bin {data.Tag}", vendorTypeIds = new[] { 1 } });
        using var ctx = new AppTestContext(_backend);
        var menu = Screen.Render<NavMenu>(ctx);

        Open(menu, "Add Actual Inventory", data.Tag, farm: true);
        // A location row is added first; the bin party is picked into it and 1,000 bushels entered
        // in its decimal input.
        menu.Click("+ Add Location");
        menu.Pick("location", $"Bin {data.Tag}");
        menu.Set("tr input[inputmode=decimal]", "1000");
        menu.Click("Add Actual");
        Closed(menu);

        Open(menu, "Adjust Actual Inventory", data.Tag, farm: true);
        // One window: the copy inside the menu's Add Sales Commits window stays hidden.
        Assert.Single(menu.Page.FindAll(".k-window"));
        // The bin row shows the 1,000 bushels just added.
        menu.Wait(() => Assert.Contains("1,000", menu.Row($"Bin {data.Tag}").TextContent));
        // A preview cancelled and then confirmed adjusts once, and the window stays open for the next.
        menu.Wait(() => menu.Row($"Bin {data.Tag}").QuerySelector("input[inputmode=decimal]")!.Change("-50"));
        // The first try is cancelled in the confirmation dialog, so nothing is adjusted by it.
        menu.Click("Adjust and Add Another");
        menu.Wait(() => menu.Page.FindAll(".k-dialog a").First(a => a.TextContent.Trim() == "Cancel").Click());
        menu.Click("Adjust and Add Another");
        menu.Wait(() => menu.Page.FindAll(".k-dialog button").Last(b => b.TextContent.Trim() == "Adjust").Click());
        // Only the confirmed try applies: 1,000 − 50 = 950, and the window stays open.
        menu.Wait(() => Assert.Contains("950", menu.Row($"Bin {data.Tag}").TextContent));
        menu.Wait(() => menu.Row($"Bin {data.Tag}").QuerySelector("input[inputmode=decimal]")!.Change("-50"));
        menu.Click("Adjust");
        // The second −50 is previewed as 900 in the dialog before the last Adjust button confirms
        // it and the window closes.
        menu.Wait(() => Assert.Contains("900", menu.Text(".k-dialog")));
        menu.Wait(() => menu.Page.FindAll(".k-dialog button").Last(b => b.TextContent.Trim() == "Adjust").Click());
        Closed(menu);

        var list = Screen.Render<GrainSaleList>(ctx);
        // The quick view of the north farm shows the 900 and labels it Actual.
        list.Wait(() => Assert.Contains("900", list.Row($"North {data.Tag}").TextContent));
        Assert.Contains("Actual", list.Row($"North {data.Tag}").TextContent);

        // The quick view's View opens its own window with the row's inventory; the menu's stay hidden.
        list.RowAction($"North {data.Tag}", "View");
        // The bin's row inside the View window shows the same 900.
        list.Wait(() => Assert.Contains("900", list.Row($"Bin {data.Tag}").TextContent));
        Assert.Empty(menu.Page.FindAll(".k-window"));
    }

    [Fact]
    public async Task Sales_commit_needs_an_elevator_and_once_added_shows_in_the_grain_sales_quick_view()
    {
        var data = await CreateFarmsAsync();
        // The bin is given both vendor types so it can be picked as elevator and delivery
        // location; 1,000 bushels of inventory are seeded in it.
        var bin = await Screen.AddAsync(_backend, "namedparty", new { displayName = $"Bin {data.Tag}", vendorTypeIds = new[] { 1, 2 } });
        await Screen.ApiAsync(_backend, "inventory", new[] { new { farmId = data.Farm1, securityId = data.Security, locationId = bin, bushels = 1000, departmentId = 1 } });
        using var ctx = new AppTestContext(_backend);
        var menu = Screen.Render<NavMenu>(ctx);

        Open(menu, "Add Sales Commits", data.Tag);
        // Ticking the north farm row and adding without an elevator must raise the elevator
        // message.
        menu.Wait(() => menu.Row($"North {data.Tag}").QuerySelector("input")!.Change(true));
        menu.Click("Add Commit to List");
        menu.Wait(() => Assert.Contains("Elevator is required.", menu.Page.Markup));

        menu.Pick("selectedElevator", $"Bin {data.Tag}");
        menu.Pick("selectedDeliveryLocation", $"Bin {data.Tag}");
        menu.Set("input#bushels", "400");
        menu.Set("input#price", "5");
        menu.Click("Add Commit to List");
        // Add Commit to List only stages the commit; Confirm Commit saves it and closes the
        // window.
        menu.Click("Confirm Commit");
        Closed(menu);

        var list = Screen.Render<GrainSaleList>(ctx);
        // 400 bushels at 5 give 400 × 5 = 2,000.
        list.Wait(() => Assert.Contains("2,000", list.Row($"North {data.Tag}").TextContent));
    }

    [Fact]
    public async Task Sales_commit_needs_its_bushels_and_once_adjusted_shows_in_the_grain_sales_quick_view()
    {
        var data = await CreateFarmsAsync();
        var bin = await Screen.AddAsync(_backend, "namedparty", new { displayName = $"Bin {data.Tag}", vendorTypeIds = new[] { 1, 2 } });
        await Screen.ApiAsync(_backend, "inventory", new[] { new { farmId = data.Farm1, securityId = data.Security, locationId = bin, bushels = 1000, departmentId = 1 } });
        // No inventory location: the validator then needs no inventories (they load after the sale is chosen).
        await Screen.ApiAsync(_backend, "commitment", new[] { new { farmId = data.Farm1, securityId = data.Security, elevatorId = bin,
            deliveryLocationId = bin, bushels = 400, price = 5, saleDate = DateTime.Today, deliveryMonth = DateTime.Today, payDate = DateTime.Today } });
        using var ctx = new AppTestContext(_backend);
        var menu = Screen.Render<NavMenu>(ctx);

        Open(menu, "Adjust Sales Commits", data.Tag, farm: true);
        // The seeded commitment is found by its 400.000 bushels and ticked, which loads it into
        // the edit fields.
        menu.Wait(() => menu.Row("400.000").QuerySelector("input.k-checkbox")!.Change(true));
        menu.Set("input#bushels", "");
        menu.Click("Adjust");
        // With bushels cleared, Adjust is refused with the bushels message.
        menu.Wait(() => Assert.Contains("Bushels is required.", menu.Page.Markup));

        menu.Set("input#bushels", "300");
        menu.Set("input#price", "6");
        menu.Click("Adjust");
        // Adjust takes 300 bushels at 6 and Update saves them; the quick view then reads 300 × 6 =
        // 1,800.
        menu.Click("Update");
        Closed(menu);

        var list = Screen.Render<GrainSaleList>(ctx);
        list.Wait(() => Assert.Contains("1,800", list.Row($"North {data.Tag}").TextContent));
    }
}
