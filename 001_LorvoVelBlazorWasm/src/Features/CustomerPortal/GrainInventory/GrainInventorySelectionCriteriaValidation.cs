/*
 * Defines the FluentValidation rule for the grain inventory selection criteria view model:
 * AccountId must not be empty, and a failure uses the shared required-field message for Account.
 */
using FluentValidation;
using LorvoVel.Shared.Validation;

namespace LorvoVel.BlazorWasm.Features.CustomerPortal.GrainInventory;

    public class GrainInventorySelectionCriteriaValidation : AbstractValidator<CustomerPortalGrainInventorySelectionCriteriaViewModel>
    {
        public GrainInventorySelectionCriteriaValidation()
        {
            RuleFor(x => x.AccountId).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Account"));
        }
    }
