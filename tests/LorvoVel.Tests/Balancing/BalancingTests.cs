/*
 * Drives the app's balancing, interest-rate, fee-schedule and budget-factor screens against an
 * in-process Backend, then reads the stored results back through the Backend's API. Each test
 * seeds data with `Api`, builds an `AppTestContext` signed in as the admin, and renders the screen
 * inside the app's wrappers. It then works the inputs through `WaitForAssertion`, which retries
 * each lookup until the screen has rendered it. Finally it asserts on the API's answer rather than
 * only on the markup. The processing date and the day's balancings live in the Backend, so a test
 * can only start or roll a day on a Backend of its own.
 */
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using AngleSharp.Dom;
using Bunit;
using LorvoVel.BlazorWasm.Features.Budgeting;
using LorvoVel.BlazorWasm.Features.Components.InterestRates;
using LorvoVel.BlazorWasm.Features.GLBalances;
using LorvoVel.BlazorWasm.Features.GLBalances.ViewModels;
using LorvoVel.Tests.App;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;
using DepartmentBalancingPage = LorvoVel.BlazorWasm.Features.DepartmentBalancing.DepartmentBalancing;
using DivisionBalancingPage = LorvoVel.BlazorWasm.Features.DivisionBalancing.DivisionBalancing;

namespace LorvoVel.Tests.Balancing;

// Each test gets its own Backend: the processing date and the day's balancings are shared state.
public class BalancingTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so every test starts with a fresh Backend
    /// and a processing date that no other test has moved.
    /// </summary>
    private readonly BackendHost _backend = new();
    private readonly HttpClient _api;

    /// <summary>
    /// This client reaches the in-process server directly and carries no sign-in; it is used only
    /// to seed data and to check results.
    /// </summary>
    public BalancingTests() => _api = _backend.CreateClient();

    /// <summary>
    /// Disposing the factory shuts down the in-process server that `_api` and every
    /// `AppTestContext` talk to.
    /// </summary>
    public void Dispose() => _backend.Dispose();

    /// <summary>
    /// Sends the call and unwraps the Backend's envelope, returning only its `data` node.
    /// </summary>
    private async Task<JsonNode> Api(HttpMethod method, string path, object body = null)
    {
        // A null body sends no content at all, as GET calls and bare actions such as `start-day`
        // need.
        var response = await _api.SendAsync(new HttpRequestMessage(method, "/api/v1/" + path) { Content = body == null ? null : JsonContent.Create(body) });
        return (await response.Content.ReadFromJsonAsync<JsonObject>())!["data"];
    }

    // The page or modal inside what the app wraps it in: the Telerik root, ErrorHandler and MainLayout's Loader.
    private static IRenderedComponent<TelerikRootComponent> Render<T>(AppTestContext ctx, Action<ComponentParameterCollectionBuilder<T>> parameters = null) where T : IComponent =>
        Screen.Render(ctx, parameters).Page;

    /// <summary>
    /// Throws when no button shows the text yet; inside `WaitForAssertion` that makes the lookup
    /// repeat until the button renders.
    /// </summary>
    private static IElement Button<T>(IRenderedComponent<T> cut, string text) where T : IComponent =>
        cut.FindAll("button").First(b => b.TextContent.Trim() == text);

    [Fact]
    public async Task Interest_rates_modal_stores_the_daily_factors_of_a_money_market_security()
    {
        // Two securities of different types are stored, and the modal's security list is expected
        // to offer only the first.
        await Api(HttpMethod.Post, "security", new { typeId = 1, displayName = "Money Market Fund" });
        await Api(HttpMethod.Post, "security", new { typeId = 2, displayName = "Corn" });
        using var ctx = new AppTestContext(_backend);
        // `Show` runs through the renderer's dispatcher (`InvokeAsync`), because it changes the
        // component's state.
        var cut = Render<InterestRatesModal>(ctx);
        await cut.InvokeAsync(() => cut.FindComponent<InterestRatesModal>().Instance.Show());

        Assert.DoesNotContain("Corn", cut.Find("#security").TextContent);
        // Selects the option whose value is 0 in the security drop-down.
        cut.WaitForAssertion(() => cut.Find("#security").Change("0"));
        var today = DateTime.Today;
        cut.WaitForAssertion(() => cut.Find("#dateFrom").Change(today.AddDays(-1).ToString("yyyy-MM-dd")));
        cut.WaitForAssertion(() => cut.Find("#dateTo").Change(today.ToString("yyyy-MM-dd")));
        cut.WaitForAssertion(() => cut.Find("#unit").Change("1"));
        // Yesterday through today at a unit of 1 gives one rate box per day: two boxes.
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll(".interest-rate-text-box").Count));
        // Only the first day gets a factor, so the search below must find exactly one stored rate,
        // and it must be yesterday's.
        cut.WaitForAssertion(() => cut.Find("#interestRate-0").Change("0.0001"));
        cut.WaitForAssertion(() => Button(cut, "Save and Close").Click());
        // The boxes leave the markup once Save and Close has stored the rates and closed the
        // modal.
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".interest-rate-text-box")));

        var rates = await Api(HttpMethod.Post, "InterestRate/search", new { });
        var stored = Assert.Single(rates!["items"]!.AsArray());
        Assert.Equal(0.0001m, (decimal)stored!["factor"]!);
        Assert.Equal(today.AddDays(-1).ToString("yyyy-MM-dd"), (string)stored["day"]);
    }

    [Fact]
    public async Task Department_balancing_is_saved_with_its_totals_and_submitted_through_the_dialog()
    {
        await Api(HttpMethod.Post, "start-day");
        using var ctx = new AppTestContext(_backend);
        var cut = Render<DepartmentBalancingPage>(ctx);
        // Today's date in the markup shows the page has loaded the day that `start-day` opened.
        cut.WaitForAssertion(() => Assert.Contains(DateTime.Today.ToString("MM/dd/yyyy"), cut.Markup));

        cut.WaitForAssertion(() => cut.FindAll("input.k-numerictextbox")[0].Change("250"));   // income deposits
        cut.WaitForAssertion(() => cut.FindAll("input.k-numerictextbox")[4].Change("250"));   // expenses disbursements
        cut.WaitForAssertion(() => Button(cut, "Save").Click());
        // The saved 250 appears as a total in an `h5` heading, formatted to two decimals.
        cut.WaitForAssertion(() => Assert.Contains("250.00</h5>", cut.Markup));

        // Verify & Submit stays disabled until the balancing has been saved.
        cut.WaitForAssertion(() => Assert.False(Button(cut, "Verify & Submit").HasAttribute("disabled")));
        cut.WaitForAssertion(() => Button(cut, "Verify & Submit").Click());
        // The dialog's checkbox must be ticked before its Submit does anything.
        cut.WaitForAssertion(() => cut.Find("input.k-checkbox").Change(true));
        cut.WaitForAssertion(() => Button(cut, "Submit").Click());

        // Re-Open becoming enabled shows the submit finished; the API is then checked for
        // department 1.
        cut.WaitForAssertion(() => Assert.True(Button(cut, "Re-Open").IsDisabled() == false));
        var statuses = await Api(HttpMethod.Get, "departments/balancing-status");
        Assert.True((bool)statuses!.AsArray().First(s => (int)s!["departmentId"]! == 1)!["isSubmitted"]!);
    }

    [Fact]
    public async Task Balanced_department_prints_its_unprinted_checks_after_screening_their_payees()
    {
        await Api(HttpMethod.Post, "start-day");
        // The vendor's short name is stored on the check below as well, so the screening step can
        // show the vendor's full name.
        var vendor = (int)(await Api(HttpMethod.Post, "namedparty", new { orgName = "Story County Coop", shortName = "STORYCOOP" }))!["id"]!;
        await Api(HttpMethod.Post, "check/addCheck", new { departmentId = 1, vendorId = vendor, vendorName = "STORYCOOP", amount = 90m, date = DateTime.Today, description = "Fuel" });
        using var ctx = new AppTestContext(_backend);
        // Records every call into the download module, so the test can see which file the page
        // asked the browser to save.
        var downloads = ctx.JSInterop.SetupModule("./_content/BlazorDownloadFile/blazorDownloadFile.js");
        var cut = Render<DepartmentBalancingPage>(ctx);
        cut.WaitForAssertion(() => Assert.Contains(DateTime.Today.ToString("MM/dd/yyyy"), cut.Markup));

        cut.WaitForAssertion(() => Button(cut, "Print Checks").Click());
        // Print Checks first shows the payee screening, which lists the vendor's full name before
        // Continue.
        cut.WaitForAssertion(() => Assert.Contains("Story County Coop", cut.Markup));   // the payee's OFAC result
        cut.WaitForAssertion(() => Button(cut, "Continue").Click());
        cut.WaitForAssertion(() => Assert.Contains("90.00", cut.Find(".k-window").TextContent));   // the checks to print
        // Two buttons now read Print Checks; `Last` takes the later one in the markup, the
        // dialog's.
        cut.WaitForAssertion(() => cut.FindAll("button").Last(b => b.TextContent.Trim() == "Print Checks").Click());

        cut.WaitForAssertion(() => Assert.Contains("Checks.pdf", downloads.Invocations.Where(i => i.Identifier == "downloadFile").Select(i => (string)i.Arguments[0]!)));
        // After printing, the only check stored carries status 2.
        Assert.Equal(2, (int)(await Api(HttpMethod.Post, "check/checks/search", new { pageIndex = 0, pageSize = 10 }))!["items"]![0]!["checkStatusId"]!);
    }

    [Fact]
    public async Task Division_balancing_rolls_the_day_confirms_the_balances_and_starts_the_next_day()
    {
        await Api(HttpMethod.Post, "start-day");
        foreach (var department in new[] { 1, 2 })
        {
            // Department 1 gets 100 in and 100 out and department 2 gets 200 of each, so each
            // balances; both are submitted, which lets the division roll the date.
            await Api(HttpMethod.Post, $"departments/{department}/balancing", new { incomeDeposits = 100 * department, expensesDisbursements = 100 * department });
            await Api(HttpMethod.Post, $"departments/{department}/balancing/submit");
        }
        // The current processing date is kept to prove that Roll Date moved it.
        var day = (string)(await Api(HttpMethod.Get, "processing-date"))!["current"];
        using var ctx = new AppTestContext(_backend);
        var cut = Render<DivisionBalancingPage>(ctx);
        cut.WaitForAssertion(() => Assert.Contains("Roll Date", cut.Markup));

        cut.WaitForAssertion(() => Button(cut, "Roll Date").Click());
        // Rolling the date takes longer, so the wait for the next step's button is stretched to 15
        // seconds.
        cut.WaitForAssertion(() => Button(cut, "Confirm Division Balanced"), TimeSpan.FromSeconds(15));
        Assert.NotEqual(day, (string)(await Api(HttpMethod.Get, "processing-date"))!["current"]);

        cut.WaitForAssertion(() => Button(cut, "Confirm Division Balanced").Click());
        cut.WaitForAssertion(() => Button(cut, "Ready for Department Balancing").Click(), TimeSpan.FromSeconds(15));
        // The button leaving the markup shows the next day has started, which the API then
        // confirms.
        cut.WaitForAssertion(() => Assert.DoesNotContain("Ready for Department Balancing", cut.Markup), TimeSpan.FromSeconds(15));
        Assert.True((bool)(await Api(HttpMethod.Get, "processing-date"))!["isCurrentDayStarted"]!);
    }

    [Fact]
    public async Task Fee_schedule_lists_the_accounts_GL_balances_and_saves_a_typed_fee_rate()
    {
        var accountId = (int)(await Api(HttpMethod.Post, "account", new { shortName = "Smith Farms", departmentId = 1 }))!["id"]!;
        var farmId = (int)(await Api(HttpMethod.Post, "farm", new { accountId, shortName = "Home 80" }))!["id"]!;
        var glAccountId = (int)(await Api(HttpMethod.Post, "glAccount", new { number = 4100, name = "Crop Sales" }))!["id"]!;
        await Api(HttpMethod.Post, "transaction", new { accountId, glAccountId, amount = 250m, transactionTypeId = 1, transactionStatusId = 1 });
        using var ctx = new AppTestContext(_backend);
        // The view model is taken from the context's own services and loaded before rendering,
        // then handed to the page as its parameter.
        var viewModel = ctx.Services.GetRequiredService<FeeScheduleListViewModel>();
        await viewModel.LoadAsync(accountId);
        var cut = Render<FeeSchedule>(ctx, p => p.Add(x => x.ViewModel, viewModel));

        cut.WaitForAssertion(() => Assert.Contains("Crop Sales", cut.Find("tbody").TextContent));
        // Typing into the rate box of the account's only GL row saves it without a button; the
        // confirmation text is awaited next.
        cut.WaitForAssertion(() => cut.Find("tbody input.k-numerictextbox").Change("1.5"));
        cut.WaitForAssertion(() => Assert.Contains("Values Updated", cut.Markup));

        // `Single` requires exactly one balance for the account: the one GL account that the
        // transaction of 250 touched.
        var balance = (await Api(HttpMethod.Post, "fee-schedule/review", new { accountId }))!.AsArray().Single();
        Assert.Equal(1.5m, (decimal)balance!["feeRate"]!);
        Assert.Equal(250m, (decimal)balance["currentBalance"]!);
        // The account's rate, set for all farms, is the farm's too when its balance is first asked for.
        var farmBalance = (await Api(HttpMethod.Post, "fee-schedule/review", new { accountId, farmId }))!.AsArray().Single();
        // The farm has no rate of its own; it still reports 1.5 from the account-wide rate.
        Assert.Equal(1.5m, (decimal)farmBalance!["feeRate"]!);
    }

    [Fact]
    public async Task Budget_factors_window_requires_a_year_then_stores_the_factors_and_creates_budgets()
    {
        var accountId = (int)(await Api(HttpMethod.Post, "account", new { shortName = "Smith Farms", departmentId = 1 }))!["id"]!;
        await Api(HttpMethod.Post, "glAccount", new { number = 5100, name = "Seed", statementLine = 1 });
        using var ctx = new AppTestContext(_backend);
        var cut = Render<BudgetFactorsWindow>(ctx);
        await cut.InvokeAsync(() => cut.FindComponent<BudgetFactorsWindow>().Instance.OpenAsync());

        cut.WaitForAssertion(() => Button(cut, "Update Factors").Click());
        // Checked straight after the click, with no wait: a missing year shows form errors at
        // once.
        Assert.NotEmpty(cut.FindAll(".k-form-error"));

        cut.WaitForAssertion(() => cut.Find("#budgetYear").Change("2026"));
        await Task.Delay(300);   // the factors of the year load first
        cut.WaitForAssertion(() => cut.Find("#CropOperatingExpenses").Change("10"));
        cut.WaitForAssertion(() => Button(cut, "Update Factors").Click());
        cut.WaitForAssertion(() => Button(cut, "Update").Click());
        cut.WaitForAssertion(() => Assert.Contains("Budget Factor updated", cut.Markup));
        var factor = await Api(HttpMethod.Get, "budgeting/budget-factors?departmentId=1&taxYear=2026");
        // The 10 typed on screen is stored as a fraction, 10 / 100 = 0.1, compared to six decimal
        // places.
        Assert.Equal(0.1, (double)factor!["cropOperatingExpenses"]!, 6);

        cut.WaitForAssertion(() => Button(cut, "Create Budget").Click());
        cut.WaitForAssertion(() => Button(cut, "Proceed").Click());
        // `@operator` is needed because `operator` is a C# keyword; the filters select the
        // account's budgets for 2026.
        var search = new { filters = new object[] { new { field = "AccountId", @operator = "eq", value = accountId }, new { field = "BudgetYear", @operator = "eq", value = 2026 } } };
        JsonArray budgets = null;
        // Budgets are created after Proceed without the page waiting, so the search repeats up to
        // 50 times, 100 ms apart (about 5 seconds), until it returns a row.
        for (var i = 0; i < 50 && budgets is not { Count: > 0 }; i++, await Task.Delay(100))
            budgets = (await Api(HttpMethod.Post, "budgeting/search", search))!["items"]!.AsArray();
        Assert.Equal("Seed", (string)budgets![0]!["glAccountName"]);
    }
}
