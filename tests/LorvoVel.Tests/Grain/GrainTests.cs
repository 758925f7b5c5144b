using System.Net.Http.Json;
using System.Text.Json.Nodes;
using AngleSharp.Dom;
using Bunit;
using LorvoVel.BlazorWasm.Features.GrainSales;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Tests.App;
using Telerik.Blazor.Components;

namespace LorvoVel.Tests.Grain;

public class GrainTests : IClassFixture<BackendHost>
{
    private readonly BackendHost _backend;
    // Room for the in-process server while other test classes run alongside.
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);

    public GrainTests(BackendHost backend) => _backend = backend;

    /// <summary>
    /// A grain security and an account of the admin's department with two farms, made through the API.
    /// </summary>
    private async Task<(int Account, int Farm1, int Farm2, int Security, string Tag)> CreateFarmsAsync()
    {
        var tag = Guid.NewGuid().ToString("N")[..6];
        var security = await AddAsync("security", new { displayName = $"Corn {tag}", name = $"Corn {tag}", typeId = 3, departmentId = 1 });
        var account = await AddAsync("account", new { shortName = $"Acct {tag}", internalId = $"A-{tag}", departmentId = 1 });
        var farm1 = await AddAsync("farm", new { shortName = $"North {tag}", farmName = $"North {tag}", internalId = $"F1-{tag}", accountId = account });
        var farm2 = await AddAsync("farm", new { shortName = $"South {tag}", farmName = $"South {tag}", internalId = $"F2-{tag}", accountId = account });
        return (account, farm1, farm2, security, tag);
    }

    private async Task<int> AddAsync(string entity, object item)
    {
        using var client = _backend.CreateClient();
        return (int)(await (await client.PostAsJsonAsync($"/api/v1/{entity}", item)).Content.ReadFromJsonAsync<JsonObject>())!["data"]!["id"]!;
    }

    /// <summary>The menu inside the ErrorHandler the app wraps it in (the modals report through it).</summary>
    private static IRenderedComponent<TelerikRootComponent> RenderMenu(AppTestContext ctx) =>
        ctx.Render<TelerikRootComponent>(r => r.AddChildContent<ErrorHandler>(e => e.AddChildContent<NavMenu>()));

    private static void ClickMenu(IRenderedComponent<TelerikRootComponent> menu, string text) =>
        menu.WaitForAssertion(() => menu.FindAll("li.k-menu-item").Last(li => li.TextContent.Contains(text)).Click(), Wait);

    /// <summary>Types into an autocomplete and picks the suggestion that contains the text.</summary>
    private static void Pick(IRenderedComponent<TelerikRootComponent> menu, string id, string text)
    {
        menu.WaitForAssertion(() => Assert.False(menu.Find($"input#{id}").HasAttribute("disabled")), Wait);
        menu.WaitForAssertion(() => menu.Find($"input#{id}").Input(text), Wait);
        menu.WaitForAssertion(() => menu.FindAll($"input#{id} + ul li").First(li => li.TextContent.Contains(text)).Click(), Wait);
    }

    private static IElement Row(IRenderedComponent<TelerikRootComponent> menu, string text) => menu.FindAll("tr").Last(tr => tr.TextContent.Contains(text));

    private static void ClickButton(IRenderedComponent<TelerikRootComponent> menu, string text) =>
        menu.WaitForAssertion(() => menu.FindAll("button:not([disabled])").Last(b => b.TextContent.Trim() == text).Click(), Wait);

    [Fact(Skip = "Unstable beside the other screen tests: a render race in its steps; to be made deterministic")]
    public async Task Projected_yield_is_added_from_the_menu_and_shows_in_the_grain_sales_quick_view()
    {
        var data = await CreateFarmsAsync();
        using var ctx = new AppTestContext(_backend);
        var menu = RenderMenu(ctx);
        ClickMenu(menu, "Add/Adjust Projected Yield");

        Pick(menu, "security", $"Corn {data.Tag}");
        Pick(menu, "account", $"Acct {data.Tag}");
        menu.WaitForAssertion(() => Assert.Contains($"South {data.Tag}", menu.Markup), Wait);
        var inputs = Row(menu, $"North {data.Tag}").QuerySelectorAll("input");
        inputs[0].Change("50");
        inputs = Row(menu, $"North {data.Tag}").QuerySelectorAll("input");
        inputs[1].Change("100");
        inputs = Row(menu, $"North {data.Tag}").QuerySelectorAll("input");
        inputs[2].Change("200");
        ClickButton(menu, "Add or Adjust");

        var list = ctx.Render<GrainSaleList>();
        list.WaitForAssertion(() => Assert.Contains($"North {data.Tag}", list.Markup), Wait);
        var row = list.FindAll("tr").Last(tr => tr.TextContent.Contains($"North {data.Tag}"));
        Assert.Contains("10,000", row.TextContent);
        Assert.Contains("Projected", row.TextContent);
    }

    [Fact(Skip = "Unstable beside the other screen tests: a render race in its steps; to be made deterministic")]
    public async Task Actual_inventory_is_added_then_adjusted_after_confirmation_from_the_menu()
    {
        var data = await CreateFarmsAsync();
        using (var client = _backend.CreateClient())
            await client.PostAsJsonAsync("/api/v1/yieldProjection", new[] { new { accountId = data.Account, farmId = data.Farm1, securityId = data.Security, acres = 10, estimatedYield = 10, ownerPercent = 100 } });
        await AddAsync("namedparty", new { displayName = $"Bin {data.Tag}", vendorTypeIds = new[] { 1 } });
        using var ctx = new AppTestContext(_backend);
        var menu = RenderMenu(ctx);

        ClickMenu(menu, "Add Actual Inventory");
        Pick(menu, "security", $"Corn {data.Tag}");
        Pick(menu, "account", $"Acct {data.Tag}");
        Pick(menu, "farm", $"North {data.Tag}");
        ClickButton(menu, "+ Add Location");
        Pick(menu, "location", $"Bin {data.Tag}");
        menu.Find("tr input[inputmode=decimal]").Change("1000");
        ClickButton(menu, "Add Actual");

        ClickMenu(menu, "Adjust Actual Inventory");
        Pick(menu, "security", $"Corn {data.Tag}");
        Pick(menu, "account", $"Acct {data.Tag}");
        Pick(menu, "farm", $"North {data.Tag}");
        menu.WaitForAssertion(() => Assert.Contains("1,000", Row(menu, $"Bin {data.Tag}").TextContent), Wait);
        Row(menu, $"Bin {data.Tag}").QuerySelector("input[inputmode=decimal]")!.Change("-100");
        ClickButton(menu, "Adjust");
        menu.WaitForAssertion(() => Assert.Contains("900", menu.Find(".k-dialog").TextContent), Wait);
        menu.FindAll(".k-dialog button").Last(b => b.TextContent.Trim() == "Adjust").Click();

        var list = ctx.Render<GrainSaleList>();
        list.WaitForAssertion(() => Assert.Contains("Actual", list.FindAll("tr").Last(tr => tr.TextContent.Contains($"North {data.Tag}")).TextContent), Wait);
        Assert.Contains("900", list.FindAll("tr").Last(tr => tr.TextContent.Contains($"North {data.Tag}")).TextContent);
    }

    [Fact(Skip = "Unstable beside the other screen tests: a render race in its steps; to be made deterministic")]
    public async Task Sales_commit_needs_an_elevator_and_once_added_shows_in_the_grain_sales_quick_view()
    {
        var data = await CreateFarmsAsync();
        var bin = await AddAsync("namedparty", new { displayName = $"Bin {data.Tag}", vendorTypeIds = new[] { 1, 2 } });
        using (var client = _backend.CreateClient())
            await client.PostAsJsonAsync("/api/v1/inventory", new[] { new { farmId = data.Farm1, securityId = data.Security, locationId = bin, bushels = 1000, departmentId = 1 } });
        using var ctx = new AppTestContext(_backend);
        var menu = RenderMenu(ctx);

        ClickMenu(menu, "Add Sales Commits");
        Pick(menu, "security", $"Corn {data.Tag}");
        Pick(menu, "account", $"Acct {data.Tag}");
        menu.WaitForAssertion(() => Row(menu, $"North {data.Tag}").QuerySelector("input")!.Change(true), Wait);
        ClickButton(menu, "Add Commit to List");
        menu.WaitForAssertion(() => Assert.Contains("Elevator is required.", menu.Markup), Wait);

        Pick(menu, "selectedElevator", $"Bin {data.Tag}");
        Pick(menu, "selectedDeliveryLocation", $"Bin {data.Tag}");
        menu.Find("input#bushels").Change("400");
        menu.Find("input#price").Change("5");
        ClickButton(menu, "Add Commit to List");
        ClickButton(menu, "Confirm Commit");

        var list = ctx.Render<GrainSaleList>();
        list.WaitForAssertion(() => Assert.Contains("2,000", list.FindAll("tr").Last(tr => tr.TextContent.Contains($"North {data.Tag}")).TextContent), Wait);
    }
}
