/*
 * Checks the debit/credit and tax bill payment validators directly on view models, with no page or
 * backend. Each model is built with null for every constructor argument and given a fixed
 * processing date and department 1, whose balancing is marked as submitted. The debit/credit
 * helper passes the GL numbers through the same change handlers the form calls. Its error filter
 * keeps only the vendor, security, units and department messages.
 */
using LorvoVel.BlazorWasm.Features.PostTransaction.Validation;
using LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels;
using LorvoVel.Shared.Dtos.DepartmentBalancing;

namespace LorvoVel.Tests.Posting;

public class PostingRuleTests
{
    /// <summary>
    /// A fixed processing date, so the results do not depend on the day the tests run.
    /// </summary>
    private static readonly DateTime Today = new(2026, 3, 2);

    // A debit/credit entry in department 1, whose balancing is submitted for the processing day.
    private static DebitCreditTransactionAddViewModel DebitCredit(int debitNumber, int creditNumber, DateTime effectiveDate)
    {
        // The GL account ids stay fixed; the rules read the numbers given to the change handlers
        // below.
        var entry = new DebitCreditTransactionAddViewModel(null, null, null, null, null, null, null, null, null, null, null, null, null)
        {
            CurrentProcessingDate = Today, DepartmentId = 1, DebitGLAccountId = 1, CreditGLAccountId = 2,
            DepartmentBalancingStatuses = new Dictionary<int, DepartmentBalancingStatusDto> { [1] = new() { DepartmentId = 1, IsSubmitted = true } }
        };
        entry.EffectiveDate = effectiveDate;
        entry.GlDebitAccountItemChanged(new() { GlAccountNumber = debitNumber });
        entry.GlCreditAccountItemChanged(new() { GlAccountNumber = creditNumber });
        return entry;
    }

    private static IEnumerable<string> Errors(DebitCreditTransactionAddViewModel entry) => new DebitCreditTransactionValidator().Validate(entry).Errors
        .Where(e => e.PropertyName is "VendorId" or "SecurityId" or "Units" or "DepartmentId").Select(e => e.ErrorMessage);

    [Fact]
    public void Debit_credit_needs_a_vendor_when_paid_from_cash_a_security_and_units_for_stock_and_no_posting_into_a_submitted_day()
    {
        // Dated the day after the submitted day, these entries test only the vendor and security
        // rules: debiting 60000 from 10000 needs a vendor, while debiting 10000 needs none.
        var later = Today.AddDays(1);
        Assert.Equal(["Vendor is required."], Errors(DebitCredit(60000, 10000, later)));
        Assert.Empty(Errors(DebitCredit(10000, 41000, later)));

        // Both directions between 15000 and 10400 need a security and units, and setting both
        // clears the errors.
        Assert.Equal(["Security is required.", "Units is required."], Errors(DebitCredit(15000, 10400, later)));
        Assert.Equal(["Security is required.", "Units is required."], Errors(DebitCredit(10400, 15000, later)));
        var stock = DebitCredit(15000, 10400, later);
        (stock.SecurityId, stock.Units) = (7, 12.5m);
        Assert.Empty(Errors(stock));

        // Dated on the processing day in department 1, whose balancing is submitted, the entry is
        // refused; in department 2, which has no status entry, it is accepted.
        Assert.Equal(["Department Balancing is submitted for today. Posting transaction is disabled."], Errors(DebitCredit(10000, 41000, Today)));
        var otherDepartment = DebitCredit(10000, 41000, Today);
        otherDepartment.DepartmentId = 2;
        Assert.Empty(Errors(otherDepartment));
    }

    [Fact]
    public void Tax_bill_payment_is_kept_out_of_a_submitted_day_only()
    {
        var payment = new TaxBillPaymentTransactionViewModel(null, null, null, null, null, null, null, null, null, null)
        {
            CurrentProcessingDate = Today, DepartmentId = 1,
            DepartmentBalancingStatuses = new Dictionary<int, DepartmentBalancingStatusDto> { [1] = new() { DepartmentId = 1, IsSubmitted = true } }
        };
        // Reuses one view model and changes only its effective date before each validation.
        IEnumerable<string> Errors(DateTime effectiveDate)
        {
            payment.EffectiveDate = effectiveDate;
            return new TaxBillPaymentValidator().Validate(payment).Errors.Select(e => e.ErrorMessage);
        }

        Assert.Equal(["Department Balancing is submitted for today. Posting transaction is disabled."], Errors(Today));
        Assert.Empty(Errors(Today.AddDays(1)));
    }
}
