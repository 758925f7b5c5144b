/*
 * Validates an account details view model with FluentValidation. It checks required fields and
 * maximum lengths, requires a closed date later than the open date, keeps status, closed date and
 * close reason consistent, and requires fee bounds only when fees are not automatic. The lookup
 * service is read once, in the constructor, to find the id of the status named "Closed".
 */
using System.Linq;
using FluentValidation;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Validation;

namespace LorvoVel.BlazorWasm.Validation
{
    public class AccountValidator : AbstractValidator<AccountDetailsViewModel>
    {
        public AccountValidator(LookupService lookupService)
        {
            RuleFor(x => x.AccountOfficerId).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Account Officer"));
            // The message lambdas pass the entered value to the message builder along with the
            // field name and limit, so the text can reflect what was typed.
            RuleFor(x => x.AccountName).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Account Name")).MaximumLength(40).WithMessage(x => ValidationMessages.MaxLengthMessage("Account Name", 40, x.AccountName));
            RuleFor(x => x.ShortName).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Short Name")).MaximumLength(18).WithMessage(x => ValidationMessages.MaxLengthMessage("Short Name", 18, x.ShortName));
            RuleFor(x => x.OpenDateDate).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Open Date"));
            RuleFor(x => x.Name2).MaximumLength(40).WithMessage(x => ValidationMessages.MaxLengthMessage("Name 2", 40, x.Name2));
            RuleFor(x => x.Name3).MaximumLength(40).WithMessage(x => ValidationMessages.MaxLengthMessage("Name 3", 40, x.Name3));
            RuleFor(x => x.Name4).MaximumLength(40).WithMessage(x => ValidationMessages.MaxLengthMessage("Name 4", 40, x.Name4));
            RuleFor(x => x.Notes).MaximumLength(60).WithMessage(x => ValidationMessages.MaxLengthMessage("Notes", 60, x.Notes));
            // An empty closed date passes. Otherwise it must be strictly later than the open date,
            // so a closed date equal to the open date fails. WithName files this whole-object rule
            // under the ClosedDateDate field.
            RuleFor(x => x).Must(x => x.ClosedDateDate == null || (x.ClosedDateDate != null && x.ClosedDateDate > x.OpenDateDate)).WithName("ClosedDateDate").WithMessage("Date Closed must be newer than Date Opened");
            
            // The id is captured once here, so later changes to the loaded lookups do not affect
            // this validator. It is null when no status is named "Closed".
            var accountStatusClosedId = lookupService.LoadedLookups.AccountStatuses.FirstOrDefault(s => s.Name == "Closed")?.Id;
            RuleFor(x => x).Must(x => x.StatusId != accountStatusClosedId || (x.StatusId == accountStatusClosedId && x.ClosedDateDate != null)).WithName("ClosedDateDate").WithMessage("When Status is Closed, Closed Date should be populated");
            // This rule checks ClosedDate, not ClosedDateDate, and reports under CloseReasonId.
            RuleFor(x => x).Must(x => x.ClosedDate == null || (x.ClosedDate != null && x.CloseReasonId != null)).WithName("CloseReasonId").WithMessage("When Closed Date is specified, Close Reason should be specified");

            // Unless skips the required check entirely when fees are automatic.
            RuleFor(x => x.MinimumFee).NotEmpty().Unless(x => x.IsFeeAutomatic).WithMessage(ValidationMessages.RequiredFieldMessage("Minimum Fee"));
            RuleFor(x => x.MaximumFee).NotEmpty().Unless(x => x.IsFeeAutomatic).WithMessage(ValidationMessages.RequiredFieldMessage("Maximum Fee"));
            // A value of 0 and a null both fail, with the same message.
            RuleFor(x => x.MoneyMarketSecurityId).NotEqual(0).WithMessage(ValidationMessages.RequiredFieldMessage("Money Market Security")).NotNull().WithMessage(ValidationMessages.RequiredFieldMessage("Money Market Security"));
        }
    }
}
