/*
 * Defines the FluentValidation rule for the asset statement selection criteria: AccountId must not
 * be empty, and a failure reports the shared required-field message built from the Account entity
 * name.
 */
using FluentValidation;
using LorvoVel.Shared.Validation;

namespace LorvoVel.BlazorWasm.Features.CustomerPortal.AssetStatement;

public class
    AssetStatementSelectionCriteriaValidation : AbstractValidator<CustomerPortalAssetStatementSelectionCriteriaViewModel>
{
    public AssetStatementSelectionCriteriaValidation()
    {
        RuleFor(x => x.AccountId).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage(nameof(LorvoVel.Domain.Entities.Accounts.Account)));
    }
}
