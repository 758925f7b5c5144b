/*
 * Checks the interested-party form: the account, party and type selections are required, and notes
 * are capped at 60 characters.
 */
using FluentValidation;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.InterestedParties;
using LorvoVel.Shared.Validation;

namespace LorvoVel.BlazorWasm.Validation;
public class InterestedPartyAddOrEditValidator : AbstractValidator<InterestedPartyAddOrEditViewModel>
{
    public InterestedPartyAddOrEditValidator()
    {
        // NotEmpty rejects null and the type's default value, so an id that was never set fails.
        RuleFor(x => x.AccountId).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Account"));
        RuleFor(x => x.NamedPartyId).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Interested Party"));
        RuleFor(x => x.TypeId).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Interested Party Type"));
        RuleFor(x => x.Notes).MaximumLength(60).WithMessage(x => ValidationMessages.MaxLengthMessage("Notes", 60, x.Notes));
    }
}
