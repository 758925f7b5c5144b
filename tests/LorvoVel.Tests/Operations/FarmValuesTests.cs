/*
 * Checks the land value and investment value updates made through the menu, reading stored values
 * back over the HTTP API. Each test makes its own account and farms with a random tag, drives the
 * window on the rendered NavMenu until it reports Values Updated, then fetches the farm or
 * investment record with GetAsync and compares the stored numbers.
 */
using System.Text.Json.Nodes;
using Bunit;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Tests.App;

namespace LorvoVel.Tests.Operations;

public class FarmValuesTests : IClassFixture<BackendHost>
{
    private readonly BackendHost _backend;

    public FarmValuesTests(BackendHost backend) => _backend = backend;

    /// <summary>
    /// Fetches /api/v1/{path} with a fresh client from the shared backend and returns the data
    /// member of the JSON reply.
    /// </summary>
    private async Task<JsonNode> GetAsync(string path)
    {
        using var client = _backend.CreateClient();
        return JsonNode.Parse(await client.GetStringAsync("/api/v1/" + path))!["data"]!;
    }

    [Fact]
    public async Task Land_value_of_the_chosen_farm_class_changes_by_the_percent()
    {
        var tag = Guid.NewGuid().ToString("N")[..6];
        var account = await Screen.AddAsync(_backend, "account", new { shortName = "ASH TRUST " + tag, departmentId = 1 });
        // Two farms of the same account in different classes: only the one whose class is ticked
        // should change.
        var excellent = await Screen.AddAsync(_backend, "farm", new { accountId = account, shortName = "AX" + tag, farmClassId = 14, totalValue = 100000, totalAcres = 50 });
        var poor = await Screen.AddAsync(_backend, "farm", new { accountId = account, shortName = "AP" + tag, farmClassId = 8, totalValue = 40000, totalAcres = 50 });

        using var ctx = new AppTestContext(_backend);
        var screen = Screen.Render<NavMenu>(ctx);
        screen.Menu("Update Land Value");
        screen.Wait(() => screen.Row("Cropland Excellent").QuerySelector("input.k-checkbox")!.Change(true));
        // A 10 % change is applied to the ticked class.
        screen.Set("#Change", "10");
        screen.Click("Update");
        screen.Wait(() => Assert.Contains("Values Updated", screen.Page.Markup));

        // 100,000 + 10 % = 110,000 for the ticked class; the other farm keeps its 40,000.
        Assert.Equal(110000m, (decimal)(await GetAsync($"farm/{excellent}"))["totalValue"]!);
        Assert.Equal(40000m, (decimal)(await GetAsync($"farm/{poor}"))["totalValue"]!);
    }

    [Fact]
    public async Task Investment_value_of_a_farm_follows_the_percent_and_is_stored()
    {
        var tag = Guid.NewGuid().ToString("N")[..6];
        var account = await Screen.AddAsync(_backend, "account", new { shortName = "ELDER TRUST " + tag, departmentId = 1 });
        var farm = await Screen.AddAsync(_backend, "farm", new { accountId = account, shortName = "EF" + tag, totalValue = 200000, totalAcres = 100 });

        using var ctx = new AppTestContext(_backend);
        var screen = Screen.Render<NavMenu>(ctx);
        screen.Menu("Update Investment Values");
        screen.Click("Update");
        // Update before an account is chosen is refused with the account message.
        screen.Wait(() => Assert.Contains("AccountId is required.", screen.Page.Markup));

        screen.Pick("account", "ELDER TRUST " + tag);
        screen.Pick("farm", "EF" + tag);
        // The farm's value is the beginning value; 5 % more is the end value, per acre too.
        screen.Wait(() =>
        {
            // The beginning value is the farm's 200,000; per acre that is 200,000 / 100 = 2,000.
            Assert.Equal(200000m, decimal.Parse(screen.Page.Find("label[for=BeginValueYear1] + input").GetAttribute("value")!));
            Assert.Equal(2000m, decimal.Parse(screen.Page.Find("label[for=CurrentBeginValuePerAcre] + input").GetAttribute("value")!));
        });
        screen.Set("label[for=PercentChangeInValue] + span input", "5");
        screen.Wait(() =>
        {
            Assert.Equal(210000m, decimal.Parse(screen.Page.Find("label[for=EndValue] + input").GetAttribute("value")!));
            Assert.Equal(2100m, decimal.Parse(screen.Page.Find("label[for=CurrentEndValuePerAcre] + input").GetAttribute("value")!));
        });
        screen.Click("Update");
        screen.Wait(() => Assert.Contains("Values Updated", screen.Page.Markup));

        var stored = await GetAsync($"invests/{farm}");
        // The form takes 5 as a percent, while the stored percentChangeInValue is the fraction
        // 0.05, next to the end value 210,000.
        Assert.Equal((210000m, 0.05), ((decimal)stored["endValue"]!, (double)stored["percentChangeInValue"]!));
    }
}
