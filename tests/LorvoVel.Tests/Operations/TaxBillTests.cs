/*
 * Creates a tax bill through the New Tax Bill window, then reopens it in the edit modal and
 * changes the amount, checking both saves through the taxbill search API. Account, farm and
 * taxable acreage are made through the API first with a random tag, and the parcel number carrying
 * that tag identifies the bill.
 */
using Bunit;
using LorvoVel.BlazorWasm.Features.Components.TaxBillComponent;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Tests.App;

namespace LorvoVel.Tests.Operations;

public class TaxBillTests : IClassFixture<BackendHost>
{
    private readonly BackendHost _backend;

    public TaxBillTests(BackendHost backend) => _backend = backend;

    [Fact]
    public async Task Tax_bill_is_created_from_the_menu_then_changed_in_the_edit_window()
    {
        var tag = Guid.NewGuid().ToString("N")[..6];
        var account = await Screen.AddAsync(_backend, "account", new { shortName = "BIRCH TRUST " + tag, departmentId = 1 });
        var farm = await Screen.AddAsync(_backend, "farm", new { accountId = account, shortName = "BF" + tag, statusId = 1, stateId = 16 });
        await Screen.AddAsync(_backend, "taxableacreage", new { accountId = account, farmId = farm, parcelNumber = "PN-" + tag, numberOfAcres = 40, stateId = 16 });

        using var ctx = new AppTestContext(_backend);
        var screen = Screen.Render<NavMenu>(ctx);
        screen.Menu("New Tax Bill");
        screen.Click("Save and Close");
        // An empty save is refused with the account message.
        screen.Wait(() => Assert.Contains("Account is required.", screen.Page.Markup));

        screen.Pick("account", "BIRCH TRUST " + tag);
        // Picking the farm loads its acreages, so the parcel can then be chosen from the list.
        screen.Pick("farm", "BF" + tag);
        screen.Choose("#taxable-acreage", "PN-" + tag);
        screen.Set("#dateDue", "2026-09-30");
        screen.Set("#taxYear", "2025");
        screen.Set("#assessedValue", "120000");
        screen.Set("#amountDue", "1850.5");
        screen.Click("Save and Close");
        screen.Wait(() => Assert.Empty(screen.Page.FindAll(".k-window")));

        // Stored unpaid in the account's department, with its acreage, as the tax bill payment grid reads it.
        var bill = (await Screen.ApiAsync(_backend, "taxbill/search", new { filters = new[] { new { field = "TaxableAcreage.ParcelNumber", @operator = "eq", value = "PN-" + tag } } }))!["items"]![0]!;
        // Checks amount 1850.5, department 1 taken from the account, status 1 and the tax year
        // 2025.
        Assert.Equal((1850.5m, 1, 1, 2025), ((decimal)bill["amountDue"]!, (int)bill["departmentId"]!, (int)bill["taxBillStatusId"]!, (int)bill["taxYear"]!));

        // Show runs through InvokeAsync so the modal's state changes on the renderer's dispatcher.
        await screen.Page.InvokeAsync(() => screen.Page.FindComponent<TaxBillModal>().Instance.Show((int)bill["id"]!));
        // The edit window preselects the bill's stored acreage.
        screen.Wait(() => Assert.Equal("PN-" + tag, screen.Page.Find("#taxable-acreage option[selected]").TextContent));
        screen.Set("#amountDue", "1900");
        screen.Click("Save Changes");
        screen.Wait(() => Assert.Empty(screen.Page.FindAll(".k-window")));
        // Searching by id confirms that 1900 was stored.
        Assert.Equal(1900m, (decimal)(await Screen.ApiAsync(_backend, "taxbill/search", new { filters = new[] { new { field = "Id", @operator = "eq", value = (int)bill["id"]! } } }))!["items"]![0]!["amountDue"]!);
    }
}
