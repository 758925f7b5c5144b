/*
 * Drives the account wizard's add/edit windows and their validators against a shared test backend.
 * The UI tests create a tagged account, set how far its creation has progressed, open the wizard
 * at one step in edit mode, and then click and fill fields through the Screen helper. Other tests
 * resolve a validator or build a view model directly and check its error messages or flags without
 * rendering. Each test instance draws a fresh six-character tag, so names it creates don't clash
 * with rows that earlier tests left in the shared backend.
 */
using Bunit;
using FluentValidation;
using LorvoVel.BlazorWasm.Pages.AccountWizard;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.FarmOperators;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.Owners;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.TaxableAcreages;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.FarmDtos;
using LorvoVel.Shared.Dtos.FarmOperator;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Tests.App;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace LorvoVel.Tests.Accounts;

/// <summary>
/// The add/edit windows inside the account wizard's steps: each step lists its rows in a grid and adds or
/// edits one in a window whose validator keeps it open until its fields pass.
/// </summary>
public class WizardStepWindowsTests : IClassFixture<BackendHost>
{
    private readonly BackendHost _backend;
    /// <summary>
    /// Six lowercase hex characters from a new Guid; xUnit builds a new class instance for each
    /// test, so every test gets its own tag while the BackendHost fixture and its data are shared.
    /// </summary>
    private readonly string _tag = Guid.NewGuid().ToString("N")[..6];

    /// <summary>
    /// The backend fixture is injected once per class and kept for the helpers that post rows
    /// straight to the API.
    /// </summary>
    public WizardStepWindowsTests(BackendHost backend) => _backend = backend;

    // An account (tagged) that has reached the given step, and the wizard opened at that step in edit mode.
    private async Task<(Screen Screen, int AccountId)> OpenStepAsync(AppTestContext ctx, AccountCreateState state, string step)
    {
        // The account is created through the app's own AccountService, which runs against the
        // fixture backend.
        var accounts = ctx.Services.GetRequiredService<AccountService>();
        var account = await accounts.CreateAsync(new AccountCreateDto { AccountName = "Acct " + _tag, ShortName = "a" + _tag, DepartmentId = 1, StatusId = 1 });
        // Setting the creation state is what lets the wizard open at a later step; a brand-new
        // account has not reached it yet.
        await accounts.SetAccountCreateState(account.Id, state);
        // Navigation happens before rendering, so the current URI already names the step; the step
        // is passed to the wizard only through this URI, while AccountId and mode go in as
        // parameters.
        ctx.Services.GetRequiredService<NavigationManager>().NavigateTo($"/account/{account.Id}/edit/{step}");
        return (Screen.Render<AccountWizard>(ctx, p => p.Add(x => x.AccountId, account.Id).Add(x => x.mode, "edit")), account.Id);
    }

    /// <summary>
    /// Posts a named party straight to the API and returns its id; the tag goes into the last and
    /// short names so autocomplete searches find only this test's party.
    /// </summary>
    private Task<int> AddPartyAsync(string lastName) =>
        Screen.AddAsync(_backend, "namedparty", new { firstName = "Pat", lastName = lastName + _tag, shortName = "p" + _tag, statusId = 1 });

    // The async rules (e.g. the owners' total) report when they finish: wait for them before saving.
    private static void NoErrors(Screen screen) => screen.Wait(() => Assert.Empty(screen.Page.FindAll(".k-form-error")));

    /// <summary>
    /// All body rows' text joined into one string, so a Contains check passes when any single row
    /// holds the expected text.
    /// </summary>
    private static string Rows(Screen screen) => string.Concat(screen.Page.FindAll(".k-grid tbody tr").Select(r => r.TextContent));

    [Fact]
    public async Task Owner_window_keeps_a_row_out_until_it_passes_then_the_grid_lists_it()
    {
        using var ctx = new AppTestContext(_backend);
        await AddPartyAsync("Owner");
        // The party was added before the wizard opened, so the owner autocomplete can already find
        // it.
        var (screen, _) = await OpenStepAsync(ctx, AccountCreateState.Owners, "owners");

        screen.Click("Add Owner");
        // Saving an empty window must fail validation and leave the window open.
        screen.Click("Save and Close");
        screen.Wait(() => Assert.Contains("Owner is required.", screen.Page.Markup));

        // Picks the party in the OwnerPartyId autocomplete by typing the tagged last name.
        screen.Pick("OwnerPartyId", "Owner" + _tag);
        screen.Set("#ownershipPercentage", "100");
        // Without this wait, Save could run while the total-ownership check is still pending.
        NoErrors(screen);
        screen.Click("Save and Close");
        // The grid shows the owner as "Last, First", which is why the tagged last name comes
        // first.
        screen.Wait(() => Assert.Contains($"Owner{_tag}, Pat", Rows(screen)));
        // The Save and Close button disappearing is how the test knows the window closed.
        screen.Wait(() => Assert.DoesNotContain("Save and Close", screen.Page.Markup));
    }

    [Fact]
    public async Task Farm_window_of_the_farms_step_adds_a_farm_of_the_account()
    {
        // Creates the farm manager that the window offers as "Mo Manager" plus the tag, used in
        // the loop below.
        await AccountsTests.AddManagerAndSecurityAsync(_backend, _tag);
        using var ctx = new AppTestContext(_backend);
        var (screen, _) = await OpenStepAsync(ctx, AccountCreateState.Farms, "farms");

        screen.Click("Add Farm");
        screen.Click("Save and Close");
        screen.Wait(() => Assert.Contains("Farm Name is required.", screen.Page.Markup));

        // Save and Add Another keeps the window open for the next farm, which saves as well.
        foreach (var (name, save) in new[] { ("S40", "Save and Add Another"), ("N80", "Save and Close") })
        {
            screen.Set("#Farm_FarmName", "Farm " + name);
            screen.Set("#short-name", name + _tag);
            screen.Choose("#state", "Iowa");
            screen.Set("#Farm_County", "Story");
            screen.Set("#totalAcres", "40");
            screen.Set("#tillableAcres", "38.5");
            screen.Set("#totalValue", "250000");
            screen.Set("#totalValueDate", "2024-03-01");
            screen.Choose("#farmManager", "Mo Manager" + _tag);
            // Takes whatever option comes last in each dropdown, so the test doesn't depend on
            // which farm classes or open reasons the backend holds.
            screen.Choose("#farmClass", screen.Page.FindAll("#farmClass option").Last().TextContent.Trim());
            screen.Choose("#openReason", screen.Page.FindAll("#openReason option").Last().TextContent.Trim());
            screen.Click(save);
            // The grid shows the short name upper-cased, and the tag is lowercase hex, hence
            // ToUpperInvariant: for tag "3fa9c1" the first row must contain "S403FA9C1".
            screen.Wait(() => Assert.Contains(name + _tag.ToUpperInvariant(), Rows(screen)));
        }
        // Only after the second save, with Save and Close, does the window go away.
        screen.Wait(() => Assert.DoesNotContain("Save and Close", screen.Page.Markup));
    }

    [Fact]
    public async Task Owners_of_an_account_may_not_own_more_than_all_of_it()
    {
        using var ctx = new AppTestContext(_backend);
        var account = await ctx.Services.GetRequiredService<AccountService>()
            .CreateAsync(new AccountCreateDto { AccountName = "Acct " + _tag, ShortName = "a" + _tag, DepartmentId = 1, StatusId = 1 });
        // A 60% owner posted straight to the API sets the existing total that every check below is
        // measured against.
        var first = await Screen.AddAsync(_backend, "owner", new { accountId = account.Id, ownerPartyId = await AddPartyAsync("First"), ownership = 60m, typeId = 1, managementCapacityId = 1 });
        var validator = ctx.Services.GetRequiredService<IValidator<OwnerAddOrEditViewModel>>();
        var owners = ctx.Services.GetRequiredService<OwnerService>();
        // Runs the async validator on the given view model and joins its messages with "|", so a
        // pass returns an empty string.
        async Task<string> Errors(OwnerAddOrEditViewModel owner, decimal percent)
        {
            (owner.AccountId, owner.OwnerPartyId, owner.TypeId, owner.ManagementCapacityId, owner.OwnershipPercentage) = (account.Id, 1, 1, 1, percent);
            return string.Join("|", (await validator.ValidateAsync(owner)).Errors.Select(e => e.ErrorMessage));
        }

        // A zero share is rejected on its own rule.
        Assert.Equal("Owner cannot have 0% Ownership", await Errors(new OwnerAddViewModel(owners), 0));
        // 60 + 50 = 110, over the limit.
        Assert.Equal("Total Ownership across Owners of Account must not be more than 100.00000%", await Errors(new OwnerAddViewModel(owners), 50));
        // 60 + 40 = 100 exactly, which is allowed.
        Assert.Equal("", await Errors(new OwnerAddViewModel(owners), 40));
        // Editing the existing 60% owner replaces its own share rather than adding to it, so 100
        // passes.
        Assert.Equal("", await Errors(new OwnerEditViewModel(owners) { Id = first }, 100));

        // Every owner counts, not only the first ten: 60% and ten of 3% leave room for 10%, not 12%.
        for (var i = 0; i < 10; i++)
            await Screen.AddAsync(_backend, "owner", new { accountId = account.Id, ownerPartyId = 1, ownership = 3m, typeId = 1, managementCapacityId = 1 });
        // 60 + 10 × 3 = 90, so 12 would make 102 and fails; if only some owners were summed, the
        // total would stay under 100 and this would pass.
        Assert.Equal("Total Ownership across Owners of Account must not be more than 100.00000%", await Errors(new OwnerAddViewModel(owners), 12));
    }

    [Fact]
    public void Taxable_acreage_zip_code_has_5_or_9_digits_and_acres_3_decimals()
    {
        using var ctx = new AppTestContext(_backend);
        // The validator is resolved for the shared add-or-edit base type and applied to an add
        // view model.
        var validator = ctx.Services.GetRequiredService<IValidator<TaxableAcreageAddOrEditViewModel>>();
        string Errors(string zip, decimal acres)
        {
            var acreage = new TaxableAcreageAddViewModel(ctx.Services.GetRequiredService<TaxableAcreageService>(), ctx.Services.GetRequiredService<NamedPartyService>(),
                ctx.Services.GetRequiredService<FarmService>()) { AccountId = 1, FarmId = 1, CountyPartyId = 1, ParcelNumber = "P-1", StateId = 16, ZipCode = zip, NumberOfAcres = acres };
            return string.Join("|", validator.Validate(acreage).Errors.Select(e => e.ErrorMessage));
        }

        // Three decimal places are allowed.
        Assert.Equal("", Errors("50010", 80.125m));
        // A nine-digit zip with no hyphen passes.
        Assert.Equal("", Errors("500101234", 80m));
        Assert.Equal("Zip Code must have 5 or 9 digits.", Errors("5001", 80m));
        // An empty zip yields only the required message, not the digit-count one as well.
        Assert.Equal("Zip Code is required.", Errors("", 80m));
        // Four decimal places fail; only the field name is checked, not the full message.
        Assert.Contains("No. of Acres", Errors("50010", 80.1255m));
    }

    [Fact]
    public void Farm_operator_can_be_primary_only_when_the_farm_has_no_other_primary_operator()
    {
        var farms = new List<FarmOutDto> { new() { Id = 1 } };
        // Party 5 is already the primary operator of the only farm.
        var operators = new List<FarmOperatorOutDto> { new() { Party = new PartyOutDto { Id = 5 }, Farm = farms[0], PrimaryOperator = true } };
        // Built without services; with a single farm the window preselects it, as the next assert
        // shows.
        var window = new FarmOperatorCreateOrEditViewModel(null, farms, operators, null, null, [], null, new AccountOutDto(), DateTime.Today, null);

        Assert.Equal(1, window.FarmId);
        // A different party than the current primary can't be made primary.
        window.PartyId = 7;
        Assert.False(window.IsPrimaryOperatorEnabled);
        Assert.Equal("Only one Primary Operator can be set.", window.PrimaryOperatorTooltip);
        // Choosing the party that already is primary enables the checkbox and shows it ticked from
        // the existing row.
        window.PartyId = 5;
        Assert.True(window.IsPrimaryOperatorEnabled);
        Assert.True(window.Dto.PrimaryOperator);

        // Clearing the list and building a second view model from it shows that, with no primary
        // on the farm, any party may be primary.
        operators.Clear();
        var other = new FarmOperatorCreateOrEditViewModel(null, farms, operators, null, null, [], null, new AccountOutDto(), DateTime.Today, null) { PartyId = 7 };
        Assert.True(other.IsPrimaryOperatorEnabled);
    }

    [Fact]
    public async Task Tickler_window_of_the_ticklers_step_adds_a_tickler_of_the_account()
    {
        using var ctx = new AppTestContext(_backend);
        var (screen, _) = await OpenStepAsync(ctx, AccountCreateState.Ticklers, "ticklers");

        screen.Click("Add Tickler");
        // The account field holds the account's short name ("a" plus the tag), showing the window
        // is tied to the wizard's account.
        screen.Wait(() => Assert.Contains($"a{_tag}", screen.Page.Find("#AccountId").GetAttribute("value")));
        screen.Choose("#ticklerTypeId", "Internal");
        screen.Choose("#termFrequencyId", "Monthly - same Day of Month");
        screen.Choose("#renewalTerm", "3");
        screen.Set("#Dto_Description", "Check the fence " + _tag);
        screen.Click("Save and Close");
        screen.Wait(() => Assert.Contains("Check the fence " + _tag, Rows(screen)));
    }
}
