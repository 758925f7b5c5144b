/*
 * Runs the client-side validators for ticklers and tax bills directly on view models, with no
 * rendering or backend, and compares the exact list and order of error messages. The tickler
 * model's processing date is fixed, so the future-date rule has a steady reference.
 */
using LorvoVel.BlazorWasm.Features.Components.TaxBillComponent.Validation;
using LorvoVel.BlazorWasm.Features.Components.TaxBillComponent.ViewModels;
using LorvoVel.BlazorWasm.Features.Ticklers.Validation;
using LorvoVel.BlazorWasm.Features.Ticklers.ViewModels;
using LorvoVel.Shared.Dtos.Tickler;
using LorvoVel.Shared.Validation;

namespace LorvoVel.Tests.Operations;

public class OperationsRuleTests
{
    /// <summary>
    /// Builds a tickler of the given type with a pending transaction of 10 and the two GL account
    /// ids, 0 meaning none.
    /// </summary>
    private static TicklerCreateOrEditViewModel Tickler(int type, DateTime effectiveDate, int debitGLAccountId = 0, int creditGLAccountId = 0) =>
        new(new TicklerUpdateDto
            {
                AccountId = 1, TicklerTypeId = type, TermFrequencyId = 2, RenewalTerm = 5, EffectiveDate = effectiveDate, SendToAccountOfficer = true,
                PendingTransactionDto = new() { Amount = 10, DebitGLAccountId = debitGLAccountId, CreditGLAccountId = creditGLAccountId }
            }, null, null, null, null, [], [], [], [], [], null, null, null, null, null, null, [], null)
        { CurrentProcessingDate = new DateTime(2026, 3, 2) };

    private static IEnumerable<string> Errors(TicklerCreateOrEditViewModel tickler) =>
        new TicklerCreateOrEditViewModelValidation().Validate(tickler).Errors.Select(e => e.ErrorMessage);

    [Fact]
    public void Tickler_is_due_after_the_processing_date_and_a_pending_transaction_needs_two_different_GL_accounts()
    {
        // An effective date equal to the processing date fails; one day later passes.
        Assert.Equal(["Effective date must be in Future."], Errors(Tickler(3, new DateTime(2026, 3, 2))));
        Assert.Empty(Errors(Tickler(3, new DateTime(2026, 3, 3))));

        // Type 1 needs both GL accounts, so zero ids give two messages; equal ids give the
        // different-accounts message once per field.
        Assert.Equal(["Post Transaction Debit GL Account is required.", "Post Transaction Credit GL Account is required."], Errors(Tickler(1, new DateTime(2026, 3, 3))));
        Assert.Equal([ValidationMessages.GLAccountsMustBeDifferent, ValidationMessages.GLAccountsMustBeDifferent], Errors(Tickler(1, new DateTime(2026, 3, 3), 5, 5)));
        Assert.Empty(Errors(Tickler(1, new DateTime(2026, 3, 3), 5, 6)));
    }

    [Fact]
    public void Tax_bill_form_clears_what_lies_below_a_changed_account_and_takes_tax_years_1900_to_2200()
    {
        var bill = new TaxBillViewModel(null, null, null, null, null) { DepartmentId = 1, AccountId = 4 };
        bill.TaxableAcreageId = 9;
        (bill.DateDue, bill.TaxYear, bill.AssessedValue, bill.AmountDue) = (new DateTime(2026, 9, 30), 1899, 1000, 50);
        // The farm is left empty here: choosing one loads its acreages through the service.
        IEnumerable<string> Errors() => new TaxBillValidator().Validate(bill).Errors.Select(e => e.ErrorMessage);
        // Tax year 1899 is rejected alongside the missing farm; 2200 is accepted.
        Assert.Equal(["Farm is required.", "Invalid Tax Year is provided"], Errors());
        bill.TaxYear = 2200;
        Assert.Equal(["Farm is required."], Errors());

        // Changing the account clears the acreage, tax year, amount and due date but keeps the
        // department.
        bill.AccountId = 5;
        Assert.Equal((1, 5, null, null, null, null), (bill.DepartmentId, bill.AccountId, bill.TaxableAcreageId, bill.TaxYear, bill.AmountDue, bill.DateDue));
    }
}
