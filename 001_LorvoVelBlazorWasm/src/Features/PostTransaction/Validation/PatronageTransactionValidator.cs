/*
 * Validates a patronage posting. The effective date, operation type, department, account and farm
 * must be non-empty. When the effective date is the processing day, the department must also pass
 * a balancing check built from the model's own statuses.
 */
using FluentValidation;
using LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels;
using LorvoVel.Shared.Validation;

namespace LorvoVel.BlazorWasm.Features.PostTransaction.Validation
{
    public class PatronageTransactionValidator : AbstractValidator<PatronageTransactionAddViewModel>
    {
        public PatronageTransactionValidator()
        {
            RuleFor(x => x.EffectiveDate)
              .NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Post Transaction Effective Date"));

            RuleFor(x => x.OperationTypeId)
                .NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Post Transaction Operation Type"));

            RuleFor(x => x.DepartmentId)
                .NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Post Transaction Department"));

            RuleFor(x => x.AccountId)
                .NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Post Transaction Account"));

            RuleFor(x => x.FarmId)
                .NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Post Transaction Farm"));

            // The When condition compares calendar days only, so a posting dated on the processing
            // day at any time runs the balancing check, and any other day skips it. The validator
            // is built from each model as it is validated.
            RuleFor(model => model.DepartmentId)
                .SetValidator(model => new DepartmentBalancingValidator(model.DepartmentBalancingStatuses))
                .When(model => model.EffectiveDate.Date == model.CurrentProcessingDate.Date);
        }
    }
}
