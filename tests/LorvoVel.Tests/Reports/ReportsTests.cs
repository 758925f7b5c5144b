/*
 * Runs reports from the reporting dashboard and the customer portal and inspects what they
 * download. An HttpClient signed in as the admin seeds data directly through the REST API, while
 * each test renders a page in an AppTestContext and sets up the download module before rendering.
 * Helpers open a report by its link, wait for the criteria markup to settle, fill pickers and
 * drop-downs, then run the report and wait for the download count to grow. The downloaded bytes
 * are read as ASCII to find the report name and the parameters embedded in them.
 */
using System.Net.Http.Json;
using System.Text;
using System.Text.Json.Nodes;
using AngleSharp.Dom;
using Bunit;
using LorvoVel.BlazorWasm.Features.CustomerPortal;
using LorvoVel.BlazorWasm.Features.Reports;
using LorvoVel.BlazorWasm.Features.Reports.Validation;
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;
using LorvoVel.Shared.Dtos.Security;
using LorvoVel.Tests.App;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Telerik.Blazor.Components;

namespace LorvoVel.Tests.Reports;

public class ReportsTests : IClassFixture<BackendHost>
{
    /// <summary>
    /// Each WaitForAssertion in this class retries for up to 15 seconds before it fails.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);
    private readonly BackendHost _backend;
    private readonly HttpClient _api;

    public ReportsTests(BackendHost backend)
    {
        _backend = backend;
        _api = backend.CreateClient();
        // The constructor blocks on sign-in because constructors cannot await; every call made
        // through _api carries the admin's bearer token.
        _api.DefaultRequestHeaders.Authorization = new("Bearer", backend.SignInAsync(AppTestContext.Admin).GetAwaiter().GetResult());
    }

    /// <summary>
    /// Posts to /api/v1/ plus the entity and returns the id inside the response's data object.
    /// </summary>
    private async Task<int> Post(string entity, object body) =>
        (int)(await (await _api.PostAsJsonAsync("/api/v1/" + entity, body)).Content.ReadFromJsonAsync<JsonObject>())!["data"]!["id"]!;

    // A named party owning a new account (the account's short name is the tag).
    private async Task<(int Party, int Account)> Owned(string tag)
    {
        var party = await Post("namedparty", new { firstName = "Owner", lastName = tag });
        // The account's short name is the tag, which PickAccount later types into the account box.
        var account = await Post("account", new { accountName = tag + " Trust", shortName = tag, taxYearEndMonth = 12, openDate = "2020-01-01", departmentId = 1 });
        await Post("owner", new { accountId = account, ownerPartyId = party, ownership = 100 });
        return (party, account);
    }

    // The page inside what the app wraps it in: the Telerik root, ErrorHandler and MainLayout's Loader.
    private static IRenderedComponent<TelerikRootComponent> Render<T>(AppTestContext ctx) where T : IComponent => Screen.Render<T>(ctx).Page;

    // What the BlazorDownloadFile stand-in hands to its JS function: file names and bytes.
    private static List<(string Name, byte[] Bytes)> Downloads(BunitJSModuleInterop module) =>
        module.Invocations.Where(i => i.Identifier == "downloadFile").Select(i => ((string)i.Arguments[0]!, (byte[])i.Arguments[1]!)).ToList();

    /// <summary>
    /// Takes the last button with that exact text inside window content, in document order.
    /// </summary>
    private static IElement Button(IRenderedComponent<TelerikRootComponent> page, string text) =>
        page.FindAll(".k-window-content button").Last(b => b.TextContent.Trim() == text);

    private static void Open(IRenderedComponent<TelerikRootComponent> page, string report)
    {
        // The link text must match exactly; the second wait lasts until the criteria window shows
        // its Run Report button.
        page.WaitForAssertion(() => page.FindAll("a.general-link").First(a => a.TextContent == report).Click(), Wait);
        page.WaitForAssertion(() => Button(page, "Run Report"), Wait);
        Settle(page);
    }

    // Waits until the criteria have loaded (the markup stops changing).
    private static void Settle(IRenderedComponent<TelerikRootComponent> page)
    {
        // Reads the markup every 200 ms until two reads in a row are equal; starting from null
        // makes the loop wait at least once.
        for (string markup = null; markup != page.Markup; Thread.Sleep(200)) markup = page.Markup;
    }

    private static void PickAccount(IRenderedComponent<TelerikRootComponent> page, string tag) => Pick(page, "account", tag);

    // Types into the (first) Autocomplete with the id and picks the suggestion that holds the text (on mouse-down, as the box does).
    private static void Pick(IRenderedComponent<TelerikRootComponent> page, string id, string text)
    {
        // Waits until the box is enabled, types the text, then fires mouse-down on the first
        // suggestion, in the list right after the input, that contains it.
        page.WaitForAssertion(() => Assert.False(page.Find("input#" + id).HasAttribute("disabled")), Wait);
        page.WaitForAssertion(() => page.Find("input#" + id).Input(text), Wait);
        page.WaitForAssertion(() => page.FindAll($"input#{id} + ul li").First(li => li.TextContent.Contains(text)).MouseDown(), Wait);
    }

    // Chooses the option showing the text in a drop-down list.
    private static void Choose(IRenderedComponent<TelerikRootComponent> page, string select, string text) => page.WaitForAssertion(() =>
        page.Find(select).Change(page.FindAll(select + " option").First(o => o.TextContent.Contains(text)).GetAttribute("value")), Wait);

    // Runs the open report and waits for its download.
    private static void RunAndDownload(IRenderedComponent<TelerikRootComponent> page, BunitJSModuleInterop module)
    {
        // Downloads are counted before running so the wait can spot the new one even after earlier
        // reports have downloaded; Settle first lets the criteria finish loading.
        var before = Downloads(module).Count;
        Settle(page);
        page.WaitForAssertion(() => Button(page, "Run Report").Click(), Wait);
        page.WaitForAssertion(() => Assert.True(Downloads(module).Count > before), Wait);
    }

    // Reports whose criteria carry a choice of their own (a required pick, a selection in a grid).
    private static readonly string[] NeedAChoice =
    [
        "Grain Sale Notice", "Grain Settlement Report", "Grain Sale Summary", "Ad Hoc Statements", "End of Month (EOM) Statements", "Mailer Sheet",
        "Estimated Accrued Fees Report", "Fee Rates by GL Accounts [GL Account]", "Real Estate Tax Summary Report", "Real Estate Tax Detail Report"
    ];
    /// <summary>
    /// For these reports the first test picks the tagged account before running.
    /// </summary>
    private static readonly string[] NeedAnAccount =
    [
        "Actual Cash Flow Report vs Budget Report", "Income And Expense Budget", "Cash Statement", "Schedule of Assets and Liabilities", "Transaction Detail",
        "Tax Worksheet", "Fee Rates by GL Accounts [Account/Farm]"
    ];

    [Fact]
    public async Task Each_report_type_chosen_on_the_dashboard_downloads_the_pdf_of_the_report_server()
    {
        await Owned("RPTA");
        using var ctx = new AppTestContext(_backend);
        var module = ctx.JSInterop.SetupModule("./_content/BlazorDownloadFile/blazorDownloadFile.js");
        var page = Render<ReportingDashboard>(ctx);

        // Every dashboard link not in NeedAChoice runs in turn, and the assertion below fixes that
        // list at 35 entries.
        var reports = page.FindAll("a.general-link").Select(a => a.TextContent).Except(NeedAChoice).ToList();
        foreach (var report in reports)
        {
            Open(page, report);
            if (NeedAnAccount.Contains(report)) PickAccount(page, "RPTA");
            RunAndDownload(page, module);
            page.WaitForAssertion(() => Button(page, "Cancel").Click(), Wait);
        }

        var downloads = Downloads(module);
        Assert.Equal(35, reports.Count);
        // The loop only waits for the count to grow, so a run may record more than one file; the
        // check is therefore a lower bound.
        Assert.True(downloads.Count >= reports.Count);
        // Every download must begin with the PDF header bytes; the bodies are then searched for
        // the report name and parameters they carry.
        Assert.All(downloads, d => Assert.StartsWith("%PDF", Encoding.ASCII.GetString(d.Bytes, 0, 4)));
        Assert.Contains(downloads, d => d.Name == "CASH BALANCES REPORT.pdf" && Encoding.ASCII.GetString(d.Bytes).Contains("Report: cash-balance"));
        // The investment return analysis runs for the user's own department, as its criteria show it.
        Assert.Contains(downloads, d => Encoding.ASCII.GetString(d.Bytes) is var pdf && pdf.Contains("Report: investment-return-analysis") && pdf.Contains("\"departmentId\": 1"));
    }

    [Fact]
    public async Task Reports_whose_criteria_need_a_choice_show_its_message_or_wait_for_it_then_download()
    {
        await Owned("RPTB");
        // An eight-character tag from a fresh GUID keeps this test's GL account, security and user
        // names apart from data other tests add to the shared backend.
        var tag = Guid.NewGuid().ToString("N")[..8];
        await Post("glAccount", new { number = 4100, name = "Fees " + tag, typeId = 3 });
        var coop = await Post("security", new { name = "Coop " + tag, typeId = (int)SecurityType.Equity, departmentId = 1 });
        // Looks up the id of the user group named Manager through the search endpoint, so the new
        // user can be picked as the EOM statements' officer.
        var manager = (await (await _api.PostAsJsonAsync("/api/v1/usergroup/search", new { })).Content.ReadFromJsonAsync<JsonObject>())!["data"]!["items"]!
            .AsArray().First(g => (string)g!["name"] == "Manager")!["id"]!.GetValue<int>();
        await Post("user", new { firstName = "Officer", lastName = tag, email = tag + "@lorvovel.local", isEnabled = true, departmentId = 1, userGroupId = manager });
        using var ctx = new AppTestContext(_backend);
        var module = ctx.JSInterop.SetupModule("./_content/BlazorDownloadFile/blazorDownloadFile.js");
        var page = Render<ReportingDashboard>(ctx);

        // Grain sale summary: the percentage to sell is required.
        Open(page, "Grain Sale Summary");
        // Run Report is clicked inside the retry, so a click made before the window is ready is
        // repeated until the required message shows.
        page.WaitForAssertion(() => { Button(page, "Run Report").Click(); Assert.Contains("Required.", page.Find(".k-window-content").TextContent); }, Wait);
        page.WaitForAssertion(() => page.Find("input#percentage2Sell").Change("50"), Wait);
        RunAndDownload(page, module);
        page.WaitForAssertion(() => Button(page, "Cancel").Click(), Wait);

        // Mailer sheet: a named party of the chosen account is required.
        Open(page, "Mailer Sheet");
        page.WaitForAssertion(() => { Button(page, "Run Report").Click(); Assert.Contains("Named Party is required", page.Find(".k-window-content").TextContent); }, Wait);
        PickAccount(page, "RPTB");
        Choose(page, "select#namedparty", "RPTB");
        RunAndDownload(page, module);
        page.WaitForAssertion(() => Button(page, "Cancel").Click(), Wait);

        // Fee rates by GL account: an income GL account is required.
        Open(page, "Fee Rates by GL Accounts [GL Account]");
        page.WaitForAssertion(() => { Button(page, "Run Report").Click(); Assert.Contains("GL Account is required.", page.Find(".k-window-content").TextContent); }, Wait);
        Choose(page, "select#farm", "Fees " + tag);
        RunAndDownload(page, module);
        page.WaitForAssertion(() => Button(page, "Cancel").Click(), Wait);

        // Real estate tax summary and detail: run only once a tax year (or due date) is chosen.
        foreach (var report in new[] { "Real Estate Tax Summary Report", "Real Estate Tax Detail Report" })
        {
            Open(page, report);
            // Waits for the year options to load before checking that Run Report is still
            // disabled.
            page.WaitForAssertion(() => Assert.True(page.FindAll("select#budgetYear option").Count > 1), Wait);
            Assert.True(Button(page, "Run Report").HasAttribute("disabled"));
            Choose(page, "select#budgetYear", DateTime.Today.Year.ToString());
            RunAndDownload(page, module);
            page.WaitForAssertion(() => Button(page, "Cancel").Click(), Wait);
        }

        // Ad hoc statements: run once a statement type is chosen.
        Open(page, "Ad Hoc Statements");
        Assert.True(Button(page, "Run Report").HasAttribute("disabled"));
        // Selects the statement type whose value is 0 in the multi-select, passing the value in an
        // array.
        page.WaitForAssertion(() => page.Find("select#reportTypes").Change(new[] { "0" }), Wait);
        RunAndDownload(page, module);
        page.WaitForAssertion(() => Button(page, "Cancel").Click(), Wait);

        // Estimated accrued fees: run once a (co-op stock) security has an estimated price.
        Open(page, "Estimated Accrued Fees Report");
        Assert.True(Button(page, "Run Report").HasAttribute("disabled"));
        Pick(page, "security", "Coop " + tag);
        page.WaitForAssertion(() => page.Find("input#estimatedPrice").Change("12.5"), Wait);
        RunAndDownload(page, module);
        page.WaitForAssertion(() => Button(page, "Cancel").Click(), Wait);

        // Transaction report: with its end date cleared it runs with no end.
        Open(page, "Transaction Report");
        // Clearing the end date makes the report receive null for it, as the bytes of the last
        // download show.
        page.WaitForAssertion(() => page.Find("input#endDate").Change(""), Wait);
        RunAndDownload(page, module);
        Assert.Contains("\"endDate\": null", Encoding.ASCII.GetString(Downloads(module).Last().Bytes));
        page.WaitForAssertion(() => Button(page, "Cancel").Click(), Wait);

        // End-of-Month statements: run once an officer (a user of the Manager group) is chosen; the officer is notified.
        Open(page, "End of Month (EOM) Statements");
        Assert.True(Button(page, "Run Report").HasAttribute("disabled"));
        Choose(page, "select#accountOfficer", "Officer " + tag);
        RunAndDownload(page, module);

        // Joins all download names with a bar, so each expected piece can be found as a substring
        // whatever report or order produced it.
        var names = string.Join("|", Downloads(module).Select(d => d.Name));
        foreach (var name in new[] { "GRAIN SALE SUMMARY", "MAILER SHEET", "FEE RATES BY GL ACCOUNT [GL ACCOUNT].pdf", "REAL ESTATE TAX SUMMARY", "REAL ESTATE TAX DETAIL",
            "AD HOC STATEMENTS.zip", "ESTIMATED ACCRUED FEES.DEPT-1.pdf", "END-OF-MONTH STATEMENTS.zip" })
            Assert.Contains(name, names);
        // The chosen security's id and the 12.5 estimated price arrive joined in one string
        // parameter.
        Assert.Contains($"\"securities\": \"{coop}-12.5\"", Encoding.ASCII.GetString(Downloads(module).Single(d => d.Name.StartsWith("ESTIMATED")).Bytes));
        using var officerApi = _backend.CreateClient();
        // Signs in as the new officer, whose email is built from the tag, and reads that officer's
        // notifications for the message about the EOM run.
        officerApi.DefaultRequestHeaders.Authorization = new("Bearer", await _backend.SignInAsync(tag + "@lorvovel.local"));
        var notices = await (await officerApi.PostAsJsonAsync("/api/v1/notification/search", new { })).Content.ReadFromJsonAsync<JsonObject>();
        Assert.Contains("End-of-Month statements were run for Ames.", notices!.ToJsonString());
    }

    [Fact]
    public async Task Grain_sale_notice_and_settlement_run_for_the_sales_commitments_checked_in_their_grid()
    {
        var tag = Guid.NewGuid().ToString("N")[..8];
        var (party, account) = await Owned(tag);
        // The farm's short name is the tag plus F, which the farm picker types.
        var farm = await Post("farm", new { accountId = account, farmName = tag + " Farm", shortName = tag + "F", internalId = "F1" });
        var corn = await Post("security", new { name = "Corn " + tag, typeId = 3, departmentId = 1 });
        // A farm under a different account holds the 3,000-bushel commitment, so the test can
        // check that the settlement grid filters by account.
        var other = await Post("farm", new { accountId = await Post("account", new { accountName = "Other", shortName = "O" + tag, departmentId = 1 }), farmName = "Other" });
        // Creates three commitments in one call: 1,000 and 2,000 bushels on the tagged farm and
        // 3,000 on the other; the last assertion takes the first id in the response's data array
        // as the 1,000-bushel one.
        var commitments = (await (await _api.PostAsJsonAsync("/api/v1/commitment", new[] { (farm, 1000), (farm, 2000), (other, 3000) }.Select(c =>
            new { farmId = c.Item1, securityId = corn, bushels = c.Item2, price = 4.5, saleDate = DateTime.Today, deliveryMonth = DateTime.Today }))).Content.ReadFromJsonAsync<JsonObject>())!["data"]!.AsArray();
        using var ctx = new AppTestContext(_backend);
        var module = ctx.JSInterop.SetupModule("./_content/BlazorDownloadFile/blazorDownloadFile.js");
        var page = Render<ReportingDashboard>(ctx);

        // Grain sale notice: runs for the checked commitments of the chosen farm, one notice per recipient (the owner).
        Open(page, "Grain Sale Notice");
        PickAccount(page, tag);
        Pick(page, "farm", tag + "F");
        CheckCommitment(page, "2,000.000");
        // With a commitment checked the button is still disabled; it is clicked only after
        // sendDeliveryToOwner is set.
        Assert.True(Button(page, "Run Report").HasAttribute("disabled"));
        page.WaitForAssertion(() => page.Find("input#sendDeliveryToOwner").Change(true), Wait);
        RunAndDownload(page, module);
        page.WaitForAssertion(() => Button(page, "Cancel").Click(), Wait);

        // Grain settlement: runs for the checked commitments of the chosen account.
        Open(page, "Grain Settlement Report");
        // Before an account is picked the grid shows the other account's 3,000 commitment too;
        // picking the account removes it.
        page.WaitForAssertion(() => Assert.Contains("3,000.000", page.Find(".k-window-content tbody").TextContent), Wait);
        PickAccount(page, tag);
        page.WaitForAssertion(() => Assert.DoesNotContain("3,000.000", page.Find(".k-window-content tbody").TextContent), Wait);
        CheckCommitment(page, "1,000.000");
        RunAndDownload(page, module);

        // The notice file is named for its recipient, the account's owner, whose party id is
        // embedded in the PDF.
        var notice = Downloads(module).Single(d => d.Name == $"Grain Sale Notice[Owner {tag}].pdf");
        Assert.Contains($"\"recipientId\": {party}", Encoding.ASCII.GetString(notice.Bytes));
        Assert.Contains($"\"commitmentIds\": \"{commitments[0]!["id"]}\"", Encoding.ASCII.GetString(Downloads(module).Single(d => d.Name.EndsWith($"_GRAIN SALE SETTLEMENT_{tag.ToUpper()}.pdf")).Bytes));
    }

    // Checks the commitment row that shows the bushels in the criteria's grid.
    private static void CheckCommitment(IRenderedComponent<TelerikRootComponent> page, string bushels) => page.WaitForAssertion(() =>
        page.FindAll(".k-window-content tbody tr").Single(tr => tr.TextContent.Contains(bushels)).QuerySelector("input.k-checkbox")!.Change(true), Wait);

    [Fact]
    public async Task Customer_portal_statements_need_one_of_the_customers_accounts_and_download_for_it()
    {
        var (party, account) = await Owned("RPTC");
        var second = await Post("account", new { accountName = "RPTC Second", shortName = "RPTC2", taxYearEndMonth = 12, openDate = "2020-01-01", departmentId = 1 });
        await Post("owner", new { accountId = second, ownerPartyId = party, ownership = 100 });
        // Sets the named party of user id 2 to the owner party through the admin API; the context
        // below signs in as AppTestContext.Customer.
        await _api.PutAsJsonAsync("/api/v1/user?id=2", new { namedPartyId = party });
        using var ctx = new AppTestContext(_backend, AppTestContext.Customer);
        var module = ctx.JSInterop.SetupModule("./_content/BlazorDownloadFile/blazorDownloadFile.js");
        var page = Render<CustomerPortal>(ctx);

        Open(page, "Cash Statement");
        // The account drop-down lists the second account too; running with nothing chosen shows
        // the required message and records no download.
        page.WaitForAssertion(() => Assert.Contains("RPTC Second", page.Find(".k-window-content select").TextContent), Wait);
        page.WaitForAssertion(() => Button(page, "Run Report").Click(), Wait);
        page.WaitForAssertion(() => Assert.Contains("Account is required", page.Find(".k-window-content").TextContent), Wait);
        Assert.Empty(Downloads(module));

        // Each statement runs for the first account, and the distinct download names must come in
        // this order.
        foreach (var statement in new[] { "Cash Statement", "Transaction Details", "Asset Statement", "Grain Inventory", "Tax Worksheets" })
        {
            Open(page, statement);
            Choose(page, ".k-window-content select", "RPTC Trust");
            RunAndDownload(page, module);
        }
        Assert.Equal(["CASH STATEMENT.pdf", "TRANSACTION DETAILS.pdf", "ASSET STATEMENT.pdf", "GRAIN INVENTORY.pdf", "TAX WORKSHEET.pdf"],
            Downloads(module).Select(d => d.Name).Distinct().ToArray());
        // The first download's PDF carries the chosen account's id.
        Assert.Contains($"\"accountId\": {account}", Encoding.ASCII.GetString(Downloads(module).First().Bytes));
    }

    [Fact]
    public void Criteria_validators_catch_date_ranges_the_report_server_cannot_take()
    {
        // Only the services are used: the view models come from the test context's container and
        // are validated directly.
        using var ctx = new AppTestContext(_backend);
        var auditLog = ctx.Services.GetRequiredService<AuditLogReportSelectionCriteriaViewModel>();
        auditLog.StartDate = new DateTime(2024, 1, 1);
        auditLog.EndDate = new DateTime(2024, 2, 1);
        // January 1 to February 1 is 31 days apart and passes; one more day fails with the single
        // range message.
        Assert.True(new AuditLogReportSelectionCriteriaViewModelValidator().Validate(auditLog).IsValid);
        auditLog.EndDate = new DateTime(2024, 2, 2);
        Assert.Equal("Date range exceeds 31 calendar days", Assert.Single(new AuditLogReportSelectionCriteriaViewModelValidator().Validate(auditLog).Errors).ErrorMessage);

        var accounts = ctx.Services.GetRequiredService<AccountsReportSelectionCriteriaViewModel>();
        accounts.StartDate = new DateTime(2024, 3, 1);
        // A start date after the end date breaks both rules, and each reports its own message in
        // this order.
        accounts.EndDate = new DateTime(2024, 2, 1);
        Assert.Equal(["Start Date must be before or equal to End Date", "End Date must be after or equal to Start Date"],
            new AccountsReportSelectionCriteriaViewModelValidator().Validate(accounts).Errors.Select(e => e.ErrorMessage).ToArray());
    }
}
