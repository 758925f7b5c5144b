/*
 * Covers GL account entry in two ways: through the rendered list page and its add form, and by
 * calling the add-or-edit validator directly on a view model built from the test context's
 * services. The validator is given the app's GLAccountService, so its uniqueness rule reaches the
 * backend host, where the second test has already created the account number it then reuses.
 */
using Bunit;
using LorvoVel.BlazorWasm.Features.GLAccounts;
using LorvoVel.BlazorWasm.Features.GLAccounts.Validation;
using LorvoVel.BlazorWasm.Features.GLAccounts.ViewModels;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.Tests.App;
using Microsoft.Extensions.DependencyInjection;

namespace LorvoVel.Tests.Posting;

public class GLAccountsTests : IClassFixture<BackendHost>
{
    private readonly BackendHost _backend;

    public GLAccountsTests(BackendHost backend) => _backend = backend;

    [Fact]
    public void GL_accounts_are_added_through_the_form_and_listed()
    {
        using var ctx = new AppTestContext(_backend);
        var screen = Screen.Render<GLAccountList>(ctx);
        screen.Click("Add GL Account");
        screen.Wait(() => Assert.Contains("Expense", screen.Text("#glAccountType")));

        // Sets the four fields the form needs; the account type and non-farm level are set by
        // option value, not by the text shown.
        void Fill(string number, string name)
        {
            screen.Set("#glNumber", number);
            screen.Set("#Name", name);
            screen.Set("#glAccountType", "3");
            screen.Set("#nonFarmLevel", "0");
        }
        Fill("71234", "Seed Expense");
        // Save and Add Another leaves the form open and blank, so the second Fill writes into the
        // same form before Save and Close.
        screen.Click("Save and Add Another");
        // The form is cleared for the next account, its Name box too.
        screen.Wait(() => Assert.Contains("Seed Expense", screen.Text(".k-grid")));
        screen.Wait(() => Assert.Equal("", screen.Page.Find("#Name").GetAttribute("value")));

        Fill("71235", "Fuel Expense");
        screen.Click("Save and Close");
        screen.Wait(() => Assert.Contains("Fuel Expense", screen.Text(".k-grid")));
        Assert.Contains("Expense", screen.Text(".k-grid"));
    }

    [Fact]
    public async Task Validator_requires_the_fields_and_a_number_no_other_account_has()
    {
        await Screen.AddAsync(_backend, "glAccount", new { number = 10000, name = "Cash", typeId = 1, nonFarmLevelId = 1 });
        using var ctx = new AppTestContext(_backend);
        var validator = new GLAccountAddOrEditValidator(ctx.Services.GetRequiredService<GLAccountService>());
        var form = ActivatorUtilities.CreateInstance<GLAccountAddViewModel>(ctx.Services);

        // A fresh view model fails every required field, and the assertion compares the messages
        // in the validator's order.
        var empty = await validator.ValidateAsync(form);
        Assert.Equal(new[] { "GL Account Number is required.", "GL Account Type is required.", "GL Account Name is required.", "Non-Farm Level is required." },
            empty.Errors.Select(e => e.ErrorMessage));

        // Number 10000 already exists on the backend, and Taxable set to true makes a Tax
        // Worksheet required, so exactly these two messages remain.
        form.Number = 10000; form.Name = "Cash again"; form.TypeId = 1; form.NonFarmLevelId = 1; form.Taxable = true;
        var taken = await validator.ValidateAsync(form);
        Assert.Equal(new[] { "GL Account Number must be unique", "Tax Worksheet is required." }, taken.Errors.Select(e => e.ErrorMessage));
    }
}
