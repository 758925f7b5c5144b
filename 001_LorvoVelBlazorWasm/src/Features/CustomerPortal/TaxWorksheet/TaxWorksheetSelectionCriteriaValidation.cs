/*
 * FluentValidation rules requiring the tax worksheet criteria to carry an account, an owner and a
 * tax year, the first two with shared required-field messages.
 */
using FluentValidation;
using LorvoVel.Shared.Validation;

namespace LorvoVel.BlazorWasm.Features.CustomerPortal.TaxWorksheet;

public class TaxWorksheetSelectionCriteriaValidation : AbstractValidator<CustomerPortalTaxWorksheetSelectionCriteriaViewModel>
{
    public TaxWorksheetSelectionCriteriaValidation()
    {
        RuleFor(x => x.AccountId)
            .NotEmpty()
                .WithMessage(ValidationMessages.RequiredFieldMessage("Account"));
        RuleFor(x => x.OwnerId)
            .NotEmpty()
                .WithMessage(ValidationMessages.RequiredFieldMessage("Owner"));
        // No WithMessage is set here, so the library's default not-empty message is reported.
        RuleFor(x => x.TaxYear)
            .NotEmpty();
    }
}
