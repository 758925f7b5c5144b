/*
 * Validates an owner-distributions posting with FluentValidation. The effective date, operation
 * type, account and amount must be non-empty, and the distributions list must not be empty. When
 * the effective date falls on the current processing day, every distribution's department must
 * also pass a balancing check.
 */
using System.Linq;
using FluentValidation;
using LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels;
using LorvoVel.Shared.Validation;

namespace LorvoVel.BlazorWasm.Features.PostTransaction.Validation
{
    public class OwnerDistributionsTransactionValidator : AbstractValidator<OwnerDistributionsTransactionAddViewModel>
    {
        public OwnerDistributionsTransactionValidator()
        {
            RuleFor(x => x.OwnerDistributions)
                .NotEmpty().WithName("OwnerDistributions").WithMessage("Owner Distributions must be present.");

            // This rule passes outright when the effective day differs from the processing day.
            // `.Date` drops the time, so 10:00 and 23:59 on the same day count as equal. Otherwise
            // each distribution's DepartmentId must pass one balancing validator built from the
            // model's statuses. An empty list passes here, and the NotEmpty rule above reports it.
            RuleFor(x => x.OwnerDistributions)
                .Must((model, owners) =>
                {
                    var validator = new DepartmentBalancingValidator(model.DepartmentBalancingStatuses);
                    return model.EffectiveDate.Date != model.CurrentProcessingDate.Date || owners.All(c => validator.Validate(c.DepartmentId).IsValid);
                }).WithMessage("One or more department's balancing is submitted for today. Posting transaction is disabled.");

            RuleFor(x => x.EffectiveDate)
                .NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Post Transaction Effective Date"));

            RuleFor(x => x.OperationTypeId)
                .NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Post Transaction Operation Type"));

            RuleFor(x => x.AccountId)
                .NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Post Transaction Account"));

            RuleFor(x => x.Amount)
                .NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Post Transaction Distribution Amount"));
        }
    }
}
