/*
 * Checks the schedule of assets and liabilities dates in two separate blocks, each running only
 * when its own date is set.
 */
using FluentValidation;
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;

namespace LorvoVel.BlazorWasm.Features.Reports.Validation
{
    public class ScheduleOfAssetsAndLiabilitiesValidator : AbstractValidator<ScheduleOfAssetsAndLiabilitiesSelectionCriteriaViewModel>
    {
        public ScheduleOfAssetsAndLiabilitiesValidator()
        {
            When(x => x.StartDate.HasValue, () =>
            {
                // A missing end date falls back to the start date, so a lone start date passes.
                RuleFor(x => x.StartDate)
                    .LessThanOrEqualTo(x => x.EndDate ?? x.StartDate)
                    .WithMessage("Start Date must be before or equal to End Date");
            });

            When(x => x.EndDate.HasValue, () =>
            {
                // The limit is the model's MaxEndDate; no start-date comparison is made here.
                RuleFor(x => x.EndDate)
                    .NotEmpty().WithMessage("Please enter end date.")
                    .LessThanOrEqualTo(x => x.MaxEndDate).WithMessage("End Date can’t be later than the current system date.");
            });
        }
    }
}
