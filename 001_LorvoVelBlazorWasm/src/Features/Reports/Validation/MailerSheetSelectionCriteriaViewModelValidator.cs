/*
 * Requires a named party on the mailer sheet criteria; that is its only rule, so other fields are
 * not checked here.
 */
using FluentValidation;
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;

namespace LorvoVel.BlazorWasm.Features.Reports.Validation
{
    public class MailerSheetSelectionCriteriaViewModelValidator : AbstractValidator<MailerSheetSelectionCriteriaViewModel>
    {
        public MailerSheetSelectionCriteriaViewModelValidator()
        {
            RuleFor(x => x.NamedPartyId)
                .NotEmpty()
                .WithMessage("Named Party is required");
        }
    }
}
