/*
 * Limits the ad hoc report end date to the model's MaxEndDate; leaving the end date unset skips
 * every check.
 */
using FluentValidation;
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;

namespace LorvoVel.BlazorWasm.Features.Reports.Validation
{
    public class AdHocReportSelectionCriteriaViewModelValidator : AbstractValidator<AdHocReportSelectionCriteriaViewModel>
    {
        public AdHocReportSelectionCriteriaViewModelValidator()
        {
            When(x => x.EndDate.HasValue, () =>
            {
                // The limit is MaxEndDate from the same model, not a clock read here; an end date
                // one day past it fails.
                RuleFor(x => x.EndDate)
                    .NotEmpty().WithMessage("Please enter end date.")
                    .LessThanOrEqualTo(x => x.MaxEndDate).WithMessage(x => $"End date can’t be later than the current system date.");
            });
        }
    }
}
