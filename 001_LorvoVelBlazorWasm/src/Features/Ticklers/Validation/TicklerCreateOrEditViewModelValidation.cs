/*
 * Validates the tickler create/edit view model: term frequency and account are required, the
 * nested update DTO goes through its own validator, and the effective date must fall at least one
 * day after the current processing date. Tickler type 1 models are also checked by the
 * pending-transaction validator.
 */
using FluentValidation;
using LorvoVel.BlazorWasm.Features.Ticklers.ViewModels;
using LorvoVel.Shared.Validation;

namespace LorvoVel.BlazorWasm.Features.Ticklers.Validation
{
    public class TicklerCreateOrEditViewModelValidation:AbstractValidator<TicklerCreateOrEditViewModel>
    {

        public TicklerCreateOrEditViewModelValidation()
        {
            RuleFor(x => x.TermFrequencyId).NotEmpty()
                .WithMessage(ValidationMessages.RequiredFieldMessage("Term Frequency"));
            
            RuleFor(x => x.AccountId).NotEmpty()
                .WithMessage(ValidationMessages.RequiredFieldMessage("Account"));
            
            RuleFor(x => x.Dto).SetValidator(new TicklerUpdateDtoValidator());

            // The rule targets the whole model because it compares two of its properties; both
            // sides are truncated to dates, so with processing day D any time on D fails and any
            // time on D+1 passes.
            RuleFor(x=>x)            
                .Must(x=>x.EffectiveDate.Date >= x.CurrentProcessingDate.AddDays(1).Date)
                .WithName("EffectiveDate")
                .WithMessage("Effective date must be in Future.");
            When(x => x.Dto.TicklerTypeId == 1, () =>
            {
                RuleFor(x => x).SetValidator(new TicklerPendingTransactionValidator());
            });

        }
        
    }
}
