/*
 * Validates the farm operator add/edit form: farm and party are required, renewal may not precede
 * signing, and the nested DTO gets its own rules.
 */
using FluentValidation;
using LorvoVel.Shared.Dtos.FarmOperator;
using LorvoVel.Shared.Validation;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.FarmOperators;

public class FarmOperatorValidation : AbstractValidator<FarmOperatorCreateOrEditViewModel>
{
    public FarmOperatorValidation()
    {
        RuleFor(x => x.FarmId)
            .NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Farm"));

        RuleFor(x => x.PartyId)
            .NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Party"));

        // The rule targets the whole model because it compares two properties, and WithName
        // reports the failure under LeaseRenewalDate. Comparing only .Date means a renewal on the
        // signing day passes even if its time of day is earlier; a null renewal date always
        // passes.
        RuleFor(x => x)
            .Must(x => x.LeaseRenewalDate == null || x.LeaseRenewalDate.Value.Date >= x.DateLeaseSigned.Date).WithName("LeaseRenewalDate")
            .WithMessage("Lease Renewal Date cannot be earlier than Date Lease Signed");

        // Fields held in the nested Dto are checked by FarmOperatorDtoValidation, and its failures
        // are merged into this form's result.
        RuleFor(x => x.Dto)
            .SetValidator(new FarmOperatorDtoValidation());
    }
}
