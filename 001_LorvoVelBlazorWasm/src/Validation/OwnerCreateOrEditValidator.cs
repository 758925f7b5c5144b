/*
 * Validates an owner add/edit form model with FluentValidation, requiring owner, type and capacity
 * ids, capping two number lengths, and checking that the ownership percentage is nonzero and keeps
 * the account's total across owners, fetched through OwnerService, within 100.
 */
using FluentValidation;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.Owners;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.Shared.Queries;
using LorvoVel.Shared.Validation;

namespace LorvoVel.BlazorWasm.Validation;

public class OwnerCreateOrEditValidator : AbstractValidator<OwnerAddOrEditViewModel>
{
    public OwnerCreateOrEditValidator(OwnerService ownerService)
    {
        RuleFor(x => x.OwnerPartyId).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Owner"));
        RuleFor(x => x.TypeId).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Owner Type"));
        RuleFor(x => x.ManagementCapacityId).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Management Capacity"));
        // The message lambda receives the model, so the rejected value can be shown in the
        // message.
        RuleFor(x => x.BankVendorNumber).MaximumLength(6).WithMessage(x => ValidationMessages.MaxLengthMessage("Bank Vendor Number", 6, x.BankVendorNumber!));
        RuleFor(x => x.AccountNumber).MaximumLength(12).WithMessage(x => ValidationMessages.MaxLengthMessage("Account Number", 12, x.AccountNumber!));
        // With CascadeMode.Stop, a zero percentage fails without running the search below.
        RuleFor(x => x).Cascade(CascadeMode.Stop).Must(x => x.OwnershipPercentage != 0).WithName("OwnershipPercentage").WithMessage("Owner cannot have 0% Ownership")
            // Check that Total Ownership Pct is <= 100
            .MustAsync(async (model, _) => {
                var request = new SearchRequest(0, 0, null, new List<QueryFilter> {
                        new("AccountId", "eq", model.AccountId)
                   });
                var queryResult = await ownerService.SearchAsync(request);
                // The owner being edited is left out so its stored share isn't counted twice. For
                // example, if the other owners hold 60, then 40 passes and 41 fails.
                var totalOwnershipPct = queryResult.Items.Where(x => x.Id != model.Id).Sum(x => x.Ownership);
                return totalOwnershipPct + model.OwnershipPercentage <= 100m;
            }).WithName("OwnershipPercentage").WithMessage("Total Ownership across Owners of Account must not be more than 100.00000%");
    }
}
