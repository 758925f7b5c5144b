/*
 * Requires a GL account on the fee rates by chart GL account criteria, reporting the shared
 * required-field message for "GL Account".
 */
using FluentValidation;
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;
using LorvoVel.Shared.Validation;

namespace LorvoVel.BlazorWasm.Features.Reports.Validation
{
    public class FeeRatesByChartGlAccountSelectionCriteriaViewModelValidator : AbstractValidator<FeeRatesByChartGlAccountSelectionCriteriaViewModel>
    {
        public FeeRatesByChartGlAccountSelectionCriteriaViewModelValidator()
        {
            // This is the only rule, so every other field passes.
            RuleFor(x => x.GlAccountId)
                .NotEmpty()
                .WithMessage(ValidationMessages.RequiredFieldMessage("GL Account"));
        }
    }
}
