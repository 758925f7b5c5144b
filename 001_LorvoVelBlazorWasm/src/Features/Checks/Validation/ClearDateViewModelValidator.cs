/*
 * Checks the clear-date form: the date must be present, and only then is it checked to be no later
 * than today's local date.
 */
using FluentValidation;

namespace LorvoVel.BlazorWasm.Features.Checks.Validation
{
    public class ClearDateViewModelValidator : AbstractValidator<ViewModels.ClearDateViewModel>
    {
        public ClearDateViewModelValidator()
        {
            RuleFor(x => x.DateCleared).Cascade(CascadeMode.Stop)
                .NotEmpty()
                .Must(x => x.Value.Date <= DateTime.Now.Date)
                .WithMessage("Future Date can not be selected");
        }
    }
}
