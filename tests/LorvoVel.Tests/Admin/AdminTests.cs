/*
 * Runs admin pages end to end against the shared test backend: users, user groups and permissions,
 * audit and OFAC logs, system lookup tables, holidays from the navigation menu, the 1099 export
 * and the Hangfire link. Each test signs in through an AppTestContext, renders the page inside the
 * app's wrappers, clicks buttons by their text and waits for markup to change, since loading and
 * saving finish asynchronously. Some tests seed rows first through the API or the app's services.
 * The 1099 test captures the exported CSV through a JS module call, and the Hangfire test checks
 * both the link it navigates to and that another group's menu leaves it out.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Bunit;
using LorvoVel.BlazorWasm.Features.Export1099;
using LorvoVel.BlazorWasm.Features.Permissions;
using LorvoVel.BlazorWasm.Features.SystemTables;
using LorvoVel.BlazorWasm.Features.Users.Components;
using LorvoVel.BlazorWasm.Pages.Admin;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos.UserGroup;
using LorvoVel.Tests.App;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Telerik.Blazor.Components;

namespace LorvoVel.Tests.Admin;

public class AdminTests : IClassFixture<BackendHost>
{
    private readonly BackendHost _backend;

    public AdminTests(BackendHost backend) => _backend = backend;

    // The page or modal inside what the app wraps it in: the Telerik root, ErrorHandler and MainLayout's Loader.
    private static IRenderedComponent<TelerikRootComponent> Render<T>(AppTestContext ctx) where T : IComponent => Screen.Render<T>(ctx).Page;

    /// <summary>
    /// Clicks the last button in document order whose trimmed text matches exactly; retrying inside
    /// WaitForAssertion covers buttons that show up only after a render.
    /// </summary>
    private static void Click(IRenderedComponent<TelerikRootComponent> cut, string text) =>
        cut.WaitForAssertion(() => cut.FindAll("button").Last(e => e.TextContent.Trim() == text).Click());

    [Fact]
    public async Task User_is_added_through_the_form_and_listed()
    {
        // A customer user is tied to a party that owns an account.
        var party = await Screen.AddAsync(_backend, "namedparty", new { firstName = "Cora", lastName = "Customerly", statusId = 1 });
        // Owning an account is what links the party to a customer account; the owner row ties the
        // new party to a freshly posted account.
        await Screen.AddAsync(_backend, "owner", new { accountId = await Screen.AddAsync(_backend, "account", new { accountName = "Cora Trust" }), ownerPartyId = party, ownership = 100 });
        using var ctx = new AppTestContext(_backend);
        var screen = Screen.Render<Users>(ctx);
        var page = screen.Page;
        // Waiting for the admin user in the grid ensures the list has loaded before the window
        // opens.
        page.WaitForAssertion(() => Assert.Contains("admin@lorvovel.local", page.Markup));
        Click(page, "Add User");
        Click(page, "Save and Close");
        page.WaitForAssertion(() => Assert.Contains("FirstName is required.", page.Markup));

        // The Customer group is chosen by the option's value, looked up from its text, because
        // Change needs the value.
        page.WaitForAssertion(() => page.Find("#userGroup").Change(
            page.FindAll("#userGroup option").First(o => o.TextContent.Contains("Customer")).GetAttribute("value")));
        screen.Pick("party-autocomplete", "Customerly, Cora");
        screen.Set("#Dto_FirstName", "Nora");
        screen.Set("#Dto_LastName", "Vance");
        screen.Set("#Dto_Email", "nora@lorvovel.local");
        // Department is set by option value "0".
        screen.Set("#department", "0");
        Click(page, "Save and Close");
        page.WaitForAssertion(() => Assert.Contains(page.FindAll("tr.k-master-row"), r => r.TextContent.Contains("nora@lorvovel.local")));
        // The window has closed once no .k-window remains.
        Assert.Empty(page.FindAll(".k-window"));
    }

    [Fact]
    public void User_group_is_added_with_a_permission_and_shown_as_a_column()
    {
        using var ctx = new AppTestContext(_backend);
        var page = Render<Permissions>(ctx);
        page.WaitForAssertion(() => Assert.Contains("IT Admin", page.Markup));
        Click(page, "Add New User Group");
        Click(page, "Save and Close");
        page.WaitForAssertion(() => Assert.Contains("Group Name is required", page.Markup));

        page.WaitForAssertion(() => page.Find("#group-name").Change("Accounting"));
        // Ticks the first permission row inside the window, so the new group is saved with one
        // permission.
        page.WaitForAssertion(() => page.Find(".k-window .k-grid-table tr.k-master-row input[type=checkbox]").Change(true));
        Click(page, "Save and Close");
        // Groups appear as columns, so the new name shows up in the table header.
        page.WaitForAssertion(() => Assert.Contains("Accounting", page.Find("thead").TextContent));
    }

    [Fact]
    public async Task Audit_log_lists_an_entity_created_and_the_ofac_log_its_checks()
    {
        using var ctx = new AppTestContext(_backend);
        // Creating a group through the service writes an audit entry for the UserGroup entity.
        await ctx.Services.GetRequiredService<UserGroupService>().CreateAsync(new UserGroupInDto { Name = "Auditors" });
        var page = Render<AuditLog>(ctx);
        page.WaitForAssertion(() => Assert.Contains("UserGroup", page.Markup));
        Assert.Contains("admin@lorvovel.local", page.Markup);
        // Double-clicking the row opens its details, which name the entity type and the group.
        page.WaitForAssertion(() => page.FindAll("tr.k-master-row").First(r => r.TextContent.Contains("UserGroup")).DoubleClick());
        page.WaitForAssertion(() => Assert.Contains("UserGroup, Auditors", page.Markup));

        var ofac = Render<OfacAuditLog>(ctx);
        // The OFAC log is only checked to render its grid.
        ofac.WaitForAssertion(() => Assert.Contains("k-grid", ofac.Markup));
    }

    [Fact]
    public void Lookup_row_added_in_system_tables_is_offered_afterwards()
    {
        using var ctx = new AppTestContext(_backend);
        var page = Render<SystemTables>(ctx);
        // Opens the Open Reason table from its link.
        page.WaitForAssertion(() => page.FindAll("a").First(a => a.TextContent == "Open Reason").Click());
        page.WaitForAssertion(() => page.Find("#Name").Change("Estate Settlement"));
        page.WaitForAssertion(() => page.Find("#Enabled").Change(true));
        Click(page, "Add");
        // The window closing marks the add as done.
        page.WaitForAssertion(() => Assert.Empty(page.FindAll(".k-window")));

        // The page reloads its lookups after the window has closed: open the list again until it holds the new row.
        page.WaitForAssertion(() =>
        {
            page.FindAll("a").First(a => a.TextContent == "Open Reason").Click();
            Assert.Contains("Estate Settlement", page.Find("#type").TextContent);
        });
    }

    [Fact]
    public void Department_is_added_in_system_tables_and_listed()
    {
        // A fresh name each run, since departments stay in the shared backend.
        var name = "Dept " + Guid.NewGuid().ToString("N")[..6];
        using var ctx = new AppTestContext(_backend);
        var page = Render<SystemTables>(ctx);
        // The last "Department" link is taken when more than one matches.
        page.WaitForAssertion(() => page.FindAll("a").Last(a => a.TextContent == "Department").Click());
        page.WaitForAssertion(() => page.Find(".k-window #name").Change(name));
        Click(page, "Add");
        Click(page, "Add");   // the confirmation
        page.WaitForAssertion(() => Assert.Contains("Values Added", page.Markup));

        page.WaitForAssertion(() => page.FindAll("a").Last(a => a.TextContent == "Department").Click());
        page.WaitForAssertion(() => Assert.Contains(name, page.Find(".k-window #type").TextContent));
    }

    [Fact]
    public void Holiday_is_added_from_the_menu_listed_and_removed()
    {
        using var ctx = new AppTestContext(_backend);
        var menu = Render<NavMenu>(ctx);
        // Opens the Holidays item from the menu, retrying until the menu has rendered.
        void OpenHolidays() => menu.WaitForAssertion(() => menu.FindAll("li.k-menu-item").Last(li => li.TextContent.Trim() == "Holidays").Click());
        OpenHolidays();
        var date = DateTime.Today.AddDays(28);
        // Moves forward to the next Wednesday so the date is never a weekend: if the date falls on
        // a Friday (5), (3 − 5 + 7) % 7 = 5 days later is a Wednesday; a Wednesday stays put.
        date = date.AddDays(((int)DayOfWeek.Wednesday - (int)date.DayOfWeek + 7) % 7);
        menu.WaitForAssertion(() => menu.Find("#name").Change("Founders Day"));
        // The date input takes yyyy-MM-dd, while the list below shows MM/dd/yyyy.
        menu.WaitForAssertion(() => menu.Find("#date").Change(date.ToString("yyyy-MM-dd")));
        Click(menu, "Add Holiday to List");
        // Adding only stages the holiday in the window's grid; Confirm saves it.
        menu.WaitForAssertion(() => Assert.Contains("Founders Day", menu.Find(".k-window .k-grid-table").TextContent));
        Click(menu, "Confirm");
        menu.WaitForAssertion(() => Assert.Empty(menu.FindAll(".k-window")));

        OpenHolidays();
        menu.WaitForAssertion(() => Assert.Contains(menu.FindAll(".k-window tr.k-master-row"), r => r.TextContent.Contains(date.ToString("MM/dd/yyyy")) && r.TextContent.Contains("Founders Day")));
        menu.WaitForAssertion(() =>
        {
            // The row's button opens a menu with Remove; both clicks retry together until the row
            // and menu are there.
            menu.FindAll("tr.k-master-row").First(r => r.TextContent.Contains("Founders Day")).QuerySelector("button")!.Click();
            menu.FindAll("li.k-menu-item").Last(li => li.TextContent.Trim() == "Remove").Click();
        });
        // Delete confirms the removal.
        Click(menu, "Delete");
        menu.WaitForAssertion(() => Assert.DoesNotContain("Founders Day", menu.Find(".k-window .k-grid-table").TextContent));
    }

    [Fact]
    public async Task Export_1099_lists_a_paid_1099_party_and_writes_its_file()
    {
        using var api = _backend.CreateClient();
        // A raw API client with the admin's bearer token, used to seed a 1099 party and its
        // payments.
        api.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", await _backend.SignInAsync(AppTestContext.Admin));
        // The party is flagged m1099 and given a tax id and zip code, so the export lists it and
        // the zip shows up in the file.
        var party = await (await api.PostAsJsonAsync("/api/v1/namedparty", new { firstName = "Ivo", lastName = "Brandt", m1099 = true, taxId = "123456789", taxFlagId = 2, address = new { zipCode = "02139" } }))
            .Content.ReadFromJsonAsync<JsonObject>();
        await api.PostAsJsonAsync("/api/v1/transaction/post/debit-credit", new { vendorId = (int)party!["data"]!["id"]!, departmentId = 1, amount = 1250.5m, effectiveDate = DateTime.Today });
        // A second payment whose response gives the sequence used to reverse it.
        var reversed = await (await api.PostAsJsonAsync("/api/v1/transaction/post/debit-credit", new { vendorId = (int)party["data"]!["id"]!, departmentId = 1, amount = 461.78m, effectiveDate = DateTime.Today }))
            .Content.ReadFromJsonAsync<JsonObject>();

        using var ctx = new AppTestContext(_backend);
        // A reversed payment counts neither itself nor its reversal.
        Assert.True(await ctx.Services.GetRequiredService<TransactionsService>().ReverseTransaction((int)reversed!["data"]!["items"]![0]!["sequence"]!));
        // Captures the JS module calls made on export, so the saved file's contents can be read
        // back.
        var file = ctx.JSInterop.SetupModule("./_content/Telerik/telerik-stand-in.js");
        var page = Render<Grid>(ctx);
        page.WaitForAssertion(() => Assert.Contains(page.FindAll("tr.k-master-row"), r => r.TextContent.Contains("Brandt, Ivo")));
        page.WaitForAssertion(() => page.Find(".norrolin-export-csv-button").Click());
        page.WaitForAssertion(() => file.VerifyInvoke("saveFile"));
        // The second argument of saveFile is the CSV as Base64, decoded here as UTF-8.
        var csv = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String((string)file.VerifyInvoke("saveFile").Arguments[1]!));
        Assert.Contains("Brandt, Ivo", csv);
        Assert.Contains("1250.5", csv);
        Assert.Contains("02139", csv);
    }

    [Fact]
    public void Hangfire_opens_with_the_session_token_for_it_admin_only()
    {
        using var ctx = new AppTestContext(_backend);
        // Every sessionStorage.getItem call returns a JSON session holding access_token "token-1".
        ctx.JSInterop.Setup<string>("sessionStorage.getItem", _ => true).SetResult("{\"access_token\":\"token-1\"}");
        var menu = Render<NavMenu>(ctx);
        menu.WaitForAssertion(() => menu.FindAll("li.k-menu-item").Last(li => li.TextContent.Trim() == "Hangfire").Click());
        // The menu navigates to the Hangfire path with the session's access token appended.
        Assert.EndsWith("/hangfire?access_token=token-1", ctx.Services.GetRequiredService<NavigationManager>().Uri);

        // A staff user of another group is not offered Hangfire.
        var clerks = ctx.Services.GetRequiredService<UserGroupService>().CreateAsync(new UserGroupInDto { Name = "Clerks" }).Result;
        ctx.Services.GetRequiredService<UsersService>().CreateAsync(new LorvoVel.Shared.Dtos.User.UserCreateDto
            { FirstName = "Cleo", LastName = "Clerk", Email = "cleo@lorvovel.local", DepartmentId = 1, UserGroupId = clerks.Id, IsEnabled = true }).Wait();
        // A second context signed in as the new user of the Clerks group.
        using var clerk = new AppTestContext(_backend, "cleo@lorvovel.local");
        var clerkMenu = Render<NavMenu>(clerk);
        // Waiting for another menu item first keeps the next assert from passing just because the
        // menu hasn't rendered yet.
        clerkMenu.WaitForAssertion(() => Assert.Contains("Audit Log", clerkMenu.Markup));
        Assert.DoesNotContain(clerkMenu.FindAll("li.k-menu-item"), li => li.TextContent.Trim() == "Hangfire");
    }
}
