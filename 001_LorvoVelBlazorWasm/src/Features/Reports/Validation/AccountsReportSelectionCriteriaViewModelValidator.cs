/*
 * Checks the accounts report date range only once a start date is chosen; leaving both dates blank
 * passes.
 */
using FluentValidation;
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;

namespace LorvoVel.BlazorWasm.Features.Reports.Validation
{
    public class AccountsReportSelectionCriteriaViewModelValidator : AbstractValidator<AccountsReportSelectionCriteriaViewModel>
    {
        public AccountsReportSelectionCriteriaViewModelValidator()
        {
            When(x => x.StartDate.HasValue, () =>
            {
                // With no end date this compares the start date with itself and passes, so the end
                // date rule below reports the gap.
                RuleFor(x => x.StartDate)
                    .LessThanOrEqualTo(x => x.EndDate ?? x.StartDate)
                    .WithMessage("Start Date must be before or equal to End Date");
                // A start after the end fails here and above, giving two messages.
                RuleFor(x => x.EndDate)
                    .NotEmpty().WithMessage("Please enter end date.")
                    .GreaterThanOrEqualTo(x => x.StartDate)
                    .WithMessage("End Date must be after or equal to Start Date");
            });
        }
    }
}
