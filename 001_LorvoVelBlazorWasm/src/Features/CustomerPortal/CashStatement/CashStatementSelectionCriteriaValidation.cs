/*
 * Validates the cash statement selection model with FluentValidation: account, end date and
 * beginning date must each be filled, and a field's date rule runs only after that field passes,
 * keeping the end date within the account's tax year and both dates before the current processing
 * date.
 */
using FluentValidation;
using LorvoVel.Shared.Validation;

namespace LorvoVel.BlazorWasm.Features.CustomerPortal.CashStatement;

public class CashStatementSelectionCriteriaValidation : AbstractValidator<CustomerPortalCashStatementSelectionCriteriaViewModel>
{
    public CashStatementSelectionCriteriaValidation()
    {
        RuleFor(x => x.AccountId).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Account")).DependentRules(() =>
        {
            RuleFor(model => model).Must(x => x.EndDate <= x.AccountTaxYearEndDate).WithName("EndDate").WithMessage("End Date can not span multiple fiscal years");
        });
        RuleFor(x => x.EndDate).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("End Date")).DependentRules(() =>
        {
            // Example: with a processing date of the 10th the latest accepted date is the 9th, so
            // choosing the 10th fails.
            RuleFor(model => model).Must(x => x.EndDate <= x.CurrentProcessingDate.AddDays(-1)).WithName("EndDate").WithMessage("Date unavailable at this time.");
        });
        RuleFor(x => x.StartDate).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Beginning Date")).DependentRules(() =>
        {
            RuleFor(model => model).Must(x => x.StartDate <= x.CurrentProcessingDate.AddDays(-1)).WithName("StartDate").WithMessage("Date unavailable at this time.");
        });
    }
}
