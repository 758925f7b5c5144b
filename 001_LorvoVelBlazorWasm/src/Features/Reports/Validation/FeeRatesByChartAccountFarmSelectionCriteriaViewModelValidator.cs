/*
 * Requires an account on the fee rates by chart account farm criteria, with the shared
 * required-field wording naming "Account".
 */
using FluentValidation;
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;
using LorvoVel.Shared.Validation;

namespace LorvoVel.BlazorWasm.Features.Reports.Validation
{
    public class FeeRatesByChartAccountFarmSelectionCriteriaViewModelValidator : AbstractValidator<FeeRatesByChartAccountFarmSelectionCriteriaViewModel>
    {
        public FeeRatesByChartAccountFarmSelectionCriteriaViewModelValidator()
        {
            // NotEmpty rejects null and the type's default, so an unset id fails.
            RuleFor(x => x.AccountId)
                .NotEmpty()
                .WithMessage(ValidationMessages.RequiredFieldMessage("Account"));
        }
    }
}
