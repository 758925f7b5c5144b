/*
 * Exercises the account screens of the Blazor client against a live backend that the class fixture
 * shares across all its tests. Each test renders components with bUnit inside an AppTestContext
 * bound to that backend, drives them by changing inputs and clicking buttons, then checks the
 * markup, the navigation address and what the client services read back. Test data goes in through
 * the backend's HTTP API or the client services. Where a test must find its own rows among those
 * left by other tests, it tags names with six hex characters from a new Guid. Rendering and
 * loading run asynchronously, so nearly every lookup sits inside WaitForAssertion, which retries
 * until it passes or times out.
 */
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Bunit;
using LorvoVel.BlazorWasm.Features.Accounts;
using LorvoVel.BlazorWasm.Features.Components.ManualCheck.ViewModels;
using LorvoVel.BlazorWasm.Pages.AccountWizard;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Tests.App;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace LorvoVel.Tests.Accounts;

public class AccountsTests : IClassFixture<BackendHost>
{
    /// <summary>
    /// xUnit creates one BackendHost for this class, so rows stored by one test are still there for
    /// the next and assertions must not expect an empty database.
    /// </summary>
    private readonly BackendHost _backend;

    public AccountsTests(BackendHost backend) => _backend = backend;

    /// <summary>
    /// Stores through the Backend's API what an account needs to pick from: a user of the seeded "Manager"
    /// group (the officer, named with the tag) and a money market security. Answers their ids.
    /// </summary>
    internal static async Task<(int Manager, int Security)> AddManagerAndSecurityAsync(BackendHost backend, string tag)
    {
        // Reads the user groups only to find the seeded Manager group's id by name; Single throws
        // if no group, or more than one, has that name.
        var groups = await Screen.ApiAsync(backend, "usergroup/search", new { pageSize = 0 });
        // The tag goes into both last name and email, so each call stores a distinct user that
        // later shows as "Mo Manager" plus the tag in the officer lists.
        var manager = await Screen.AddAsync(backend, "user", new
        {
            firstName = "Mo", lastName = "Manager" + tag, email = $"mo{tag}@lorvovel.local", isEnabled = true, departmentId = 1,
            userGroupId = (int)groups!["items"]!.AsArray().Single(g => (string)g!["name"] == "Manager")!["id"]!
        });
        var security = await Screen.AddAsync(backend, "security", new { typeId = 1, name = "MM Fund " + tag, departmentId = 1 });
        return (manager, security);
    }

    /// <summary>
    /// Answers the stored item under the response's data member, so callers read fields such as
    /// party["id"]; a body with no data member ends in a NullReferenceException when AsObject is
    /// called on null.
    /// </summary>
    private static async Task<JsonObject> Post(HttpClient client, string entity, JsonObject item) =>
        (await (await client.PostAsJsonAsync($"/api/v1/{entity}", item)).Content.ReadFromJsonAsync<JsonObject>())!["data"]!.AsObject();

    /// <summary>
    /// Navigating before Render means the NavigationManager already holds the step's address when
    /// the wizard first renders; accountId and mode stay null for a new account.
    /// </summary>
    private static IRenderedComponent<ErrorHandler> RenderWizard(AppTestContext ctx, string url, int? accountId = null, string mode = null)
    {
        ctx.Services.GetRequiredService<NavigationManager>().NavigateTo(url);
        return ctx.Render<ErrorHandler>(p => p.AddChildContent<AccountWizard>(w => w.Add(x => x.AccountId, accountId).Add(x => x.mode, mode)));
    }

    /// <summary>
    /// First throws while no button with that trimmed text has rendered yet, and WaitForAssertion
    /// catches this and retries; when several buttons match, the first in document order is
    /// clicked.
    /// </summary>
    private static void Click(IRenderedComponent<ErrorHandler> page, string text) =>
        page.WaitForAssertion(() => page.FindAll("button").First(b => b.TextContent.Trim() == text).Click());

    [Fact]
    public async Task Account_is_created_in_the_wizard_then_edited()
    {
        var tag = Guid.NewGuid().ToString("N")[..6];
        var (managerId, _) = await AddManagerAndSecurityAsync(_backend, tag);
        using var ctx = new AppTestContext(_backend);
        var page = RenderWizard(ctx, "/account/create");
        page.WaitForAssertion(() => Assert.Contains("Account details", page.Markup));

        // Clicking Next on the empty form must show the required-name message, which shows that
        // validation holds the wizard on the details step.
        Click(page, "Next");
        page.WaitForAssertion(() => Assert.Contains("Account Name is required.", page.Markup));

        page.WaitForAssertion(() => page.Find("#AccountName").Change("Hollow Creek Farms"));
        page.WaitForAssertion(() => page.Find("#ShortName").Change("hollowcreek"));
        // The option is picked by its visible text, which also checks that the new manager is
        // offered; its value attribute is what Change then sets on the select.
        page.WaitForAssertion(() => page.Find("#accountOfficer").Change(
            page.FindAll("#accountOfficer option").First(o => o.TextContent == "Mo Manager" + tag).GetAttribute("value")));
        page.WaitForAssertion(() => page.Find("#moneyMarketSecurity").Change(
            page.FindAll("#moneyMarketSecurity option").First(o => o.TextContent == "MM Fund " + tag).GetAttribute("value")));
        Click(page, "Next");
        var nav = ctx.Services.GetRequiredService<NavigationManager>();
        // Saving the details moves the wizard to the owners step of the new account, which can
        // take longer than the default wait.
        page.WaitForAssertion(() => Assert.Matches(@"/account/\d+/create/owners$", nav.Uri), TimeSpan.FromSeconds(15));
        // For an address ending "/account/42/create/owners", splitting on '/' leaves "42" third
        // from the end, which [^3] picks out.
        var id = int.Parse(nav.Uri.Split('/')[^3]);

        // A second context starts with fresh services, so nothing the first context cached carries
        // over and the edit page shows only what it loads for this id.
        using var edit = new AppTestContext(_backend);
        var editPage = RenderWizard(edit, $"/account/{id}/edit/details", id, "edit");
        editPage.WaitForAssertion(() => Assert.Contains("hollowcreek", editPage.Markup));
        editPage.WaitForAssertion(() => editPage.Find("#AccountName").Change("Hollow Creek Farms LLC"));
        Click(editPage, "Save and Exit");
        editPage.WaitForAssertion(() => Assert.EndsWith("/accounts", edit.Services.GetRequiredService<NavigationManager>().Uri));

        // Read back through AccountService to check both the edited name and that the officer
        // chosen at creation survived the edit.
        var account = await edit.Services.GetRequiredService<AccountService>().GetAsync(id);
        Assert.Equal("Hollow Creek Farms LLC", account.AccountName);
        Assert.Equal(managerId, account.AccountOfficer.Id);
    }

    [Fact]
    public async Task Account_list_shows_the_users_department_and_filters_by_another()
    {
        using var ctx = new AppTestContext(_backend);
        var accounts = ctx.Services.GetRequiredService<AccountService>();
        // Only the department 1 account should show at first, and only the department 2 account
        // once Cedar Falls is chosen.
        var ames = await accounts.CreateAsync(new AccountCreateDto { AccountName = "Prairie Rose", ShortName = "prairierose", DepartmentId = 1, StatusId = 1 });
        await accounts.CreateAsync(new AccountCreateDto { AccountName = "Falls Ridge", ShortName = "fallsridge", DepartmentId = 2, StatusId = 1 });

        var page = ctx.Render<ErrorHandler>(p => p.AddChildContent<AccountList>());
        page.WaitForAssertion(() => Assert.Contains("prairierose", page.Markup), TimeSpan.FromSeconds(15));
        // Checked after the wait, once the list has loaded, so the missing row cannot be blamed on
        // timing.
        Assert.DoesNotContain("fallsridge", page.Markup);
        Assert.Contains($"href=\"/account/{ames.Id}/edit/review\"", page.Markup);

        page.WaitForAssertion(() =>
        {
            // The department select is the first select whose text includes Cedar Falls; until its
            // options load, First throws and the block is retried.
            var department = page.FindAll("select").First(s => s.TextContent.Contains("Cedar Falls"));
            department.Change(department.QuerySelectorAll("option").First(o => o.TextContent == "Cedar Falls").GetAttribute("value"));
        });
        page.WaitForAssertion(() => Assert.Contains("fallsridge", page.Markup));
        Assert.DoesNotContain("prairierose", page.Markup);

        // The next visit starts from the user's department again and offers a manager added meanwhile.
        var tag = Guid.NewGuid().ToString("N")[..6];
        await AddManagerAndSecurityAsync(_backend, tag);
        // Rendering AccountList again in the same context must list the manager stored after the
        // first render, so the officer choices are not kept from an earlier visit.
        var again = ctx.Render<ErrorHandler>(p => p.AddChildContent<AccountList>());
        again.WaitForAssertion(() => Assert.Contains("Mo Manager" + tag, again.Markup), TimeSpan.FromSeconds(15));
    }

    [Fact]
    public async Task Owner_failing_the_OFAC_check_is_shown_and_its_override_recorded()
    {
        using var ctx = new AppTestContext(_backend);
        var account = await ctx.Services.GetRequiredService<AccountService>()
            .CreateAsync(new AccountCreateDto { AccountName = "Stony Brook", ShortName = "stonybrook", DepartmentId = 1, StatusId = 1 });
        await ctx.Services.GetRequiredService<AccountService>().SetAccountCreateState(account.Id, AccountCreateState.Owners);
        using var client = _backend.CreateClient();
        // The test depends on the backend's OFAC check flagging this party; the results window
        // lists it as "Sanctioned, Sam".
        var party = await Post(client, "namedparty", new JsonObject { ["firstName"] = "Sam", ["lastName"] = "Sanctioned", ["shortName"] = "ssam", ["statusId"] = 1 });
        var owner = await Post(client, "owner", new JsonObject { ["accountId"] = account.Id, ["ownerPartyId"] = (int)party["id"], ["ownership"] = 100, ["typeId"] = 1, ["managementCapacityId"] = 1 });

        // Another screen's OFAC window (a manual check's) wired its own Continue earlier in the session.
        var otherScreensContinueRan = false;
        // Task.FromResult assigns true to the flag and answers a finished task. The flag must stay
        // false to the end, so the wizard's Continue must never run a handler that another screen
        // left on the shared view model.
        ctx.Services.GetRequiredService<ManualCheckViewModel>().OFACResultsViewModel.OnNext = () => Task.FromResult(otherScreensContinueRan = true);

        var page = RenderWizard(ctx, $"/account/{account.Id}/edit/owners", account.Id, "edit");
        page.WaitForAssertion(() => Assert.Contains("Next", page.Markup));
        Click(page, "Next");
        page.WaitForAssertion(() => Assert.Contains("OFAC Query Results", page.Markup), TimeSpan.FromSeconds(15));
        Assert.Contains("Sanctioned, Sam", page.Markup);

        // Picks the radio item whose text contains Override and checks its input, which is what
        // makes the reason textarea matter.
        page.WaitForAssertion(() => page.FindAll("li.k-radio-list-item").First(l => l.TextContent.Contains("Override")).QuerySelector("input")!.Change(true));
        page.WaitForAssertion(() => page.Find("textarea").Change("Different person, checked by phone"));
        Click(page, "Continue");
        page.WaitForAssertion(() => Assert.Contains("Confirm", page.Markup));
        // Continue asks for confirmation first; the override is stored only after Confirm is
        // clicked.
        Click(page, "Confirm");

        page.WaitForAssertion(() => Assert.DoesNotContain("OFAC Query Results", page.Markup), TimeSpan.FromSeconds(15));

        // The collection expression passes the one owner id; Single fails unless exactly one
        // result comes back for it.
        var info = (await ctx.Services.GetRequiredService<OFACService>().LoadOwnersInfoAsync(account.Id, [(int)owner["id"]])).Single();
        Assert.True(info.IsOverridden);
        Assert.Equal("Different person, checked by phone", info.OverrideMessage);
        Assert.False(otherScreensContinueRan);

        // The owners grid shows the override and offers its details.
        using var again = new AppTestContext(_backend);
        var owners = RenderWizard(again, $"/account/{account.Id}/edit/owners", account.Id, "edit");
        owners.WaitForAssertion(() => Assert.Contains("Overriden: Different person, checked by phone", owners.Markup), TimeSpan.FromSeconds(15));

        // Once the owner is deleted, the next owner added gets neither its id nor its OFAC result.
        Assert.True(await ctx.Services.GetRequiredService<OwnerService>().DeleteAsync((int)owner["id"]));
        var next = await Post(client, "owner", new JsonObject { ["accountId"] = account.Id, ["ownerPartyId"] = (int)party["id"], ["ownership"] = 100, ["typeId"] = 1, ["managementCapacityId"] = 1 });
        // Assert.Empty requires LoadOwnersInfoAsync to answer no entry at all for an owner that
        // has no OFAC result.
        Assert.Empty(await ctx.Services.GetRequiredService<OFACService>().LoadOwnersInfoAsync(account.Id, [(int)next["id"]]));
    }

    [Fact]
    public async Task Wizard_steps_follow_one_another_to_the_review()
    {
        using var ctx = new AppTestContext(_backend);
        var tag = Guid.NewGuid().ToString("N")[..6];
        var (managerId, securityId) = await AddManagerAndSecurityAsync(_backend, tag);
        var account = await ctx.Services.GetRequiredService<AccountService>()
            .CreateAsync(new AccountCreateDto
            {
                AccountName = "Elm Hollow", ShortName = "elmhollow", DepartmentId = 1, StatusId = 1, AccountOfficerId = managerId,
                MoneyMarketSecurityId = securityId, AccountTypeId = 1, TaxYearEndMonth = 12, OpenDate = DateTimeOffset.Now, AccountOpenReasonId = 1
            });
        await ctx.Services.GetRequiredService<AccountService>().SetAccountCreateState(account.Id, AccountCreateState.Owners);
        // The farm's short name CREEK80 is what the review is later expected to list.
        await Screen.AddAsync(_backend, "farm", new { accountId = account.Id, farmName = "Creek 80", shortName = "CREEK80", county = "Story", stateId = 16, statusId = 1, farmClassId = 1 });
        var page = RenderWizard(ctx, $"/account/{account.Id}/create/owners", account.Id, "create");
        var nav = ctx.Services.GetRequiredService<NavigationManager>();
        // The wizard shows a step's address before the step has loaded; a Next clicked then is lost, so each
        // click waits for the stepper to mark the step as the current one.
        int Current() => page.FindAll(".k-step").ToList().FindIndex(step => step.ClassList.Contains("k-step-current"));
        var steps = new[] { "details", "owners", "interestedparties", "farms", "operators", "taxableacreage", "ticklers", "fee-schedule", "review" };
        // index names the step expected after each Next. On the first pass index is 2: the test
        // waits for step 1, owners, to be current, clicks Next and expects
        // /create/interestedparties. The last pass, index 8, expects review, so Next is clicked
        // seven times.
        for (var index = 2; index < steps.Length; index++)
        {
            // The lambdas read index while the loop is still on it, because WaitForAssertion
            // returns before the next iteration starts.
            page.WaitForAssertion(() => Assert.Equal(index - 1, Current()), TimeSpan.FromSeconds(15));
            Click(page, "Next");
            page.WaitForAssertion(() => Assert.EndsWith($"/create/{steps[index]}", nav.Uri), TimeSpan.FromSeconds(15));
        }
        // Both elmhollow, from the account, and the tagged security name, from its money market
        // choice, must appear on the review.
        page.WaitForAssertion(() => Assert.Contains("elmhollow", page.Markup));
        // The review lists what the account holds.
        page.WaitForAssertion(() => Assert.Contains("CREEK80", page.Markup));
        Assert.Contains("MM Fund " + tag, page.Markup);
    }
}
