/*
 * Validates tax worksheet report criteria with FluentValidation: an account is always required,
 * and the date rules run only when a start date is given.
 */
using FluentValidation;
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;

namespace LorvoVel.BlazorWasm.Features.Reports.Validation;

public class TaxWorksheetReportSelectionCriteriaViewModelValidator : AbstractValidator<TaxWorksheetReportSelectionCriteriaViewModel>
{
    public TaxWorksheetReportSelectionCriteriaViewModelValidator()
    {
        RuleFor(x => x.AccountId)
            .NotEmpty().WithMessage("Account is required");
        // A null StartDate skips both date rules, so an end date entered alone passes.
        When(x => x.StartDate != null, () => {
            RuleFor(x => x.StartDate)
                     .LessThanOrEqualTo(x => x.EndDate ?? x.StartDate).WithMessage("End Date is earlier than Start Date");
            RuleFor(x => x.EndDate)
                     .NotEmpty().WithMessage("Please enter end date.")
                     .GreaterThanOrEqualTo(x => x.StartDate).WithMessage("End Date is earlier than Start Date");
        });
    }
}
