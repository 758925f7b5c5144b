/*
 * Requires an effective date on a grain sale settlement posting. When that date is the current
 * processing date, it also checks the department through DepartmentBalancingValidator, built from
 * the model's own statuses.
 */
using FluentValidation;
using LorvoVel.Shared.Validation;
using GrainSaleSettlementTransactionViewModel = LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels.GrainSaleSettlementTransactionViewModel;

namespace LorvoVel.BlazorWasm.Features.PostTransaction.Validation;

public class GrainSaleSettlementTransactionValidator : AbstractValidator<GrainSaleSettlementTransactionViewModel>
{
    public GrainSaleSettlementTransactionValidator()
    {
        RuleFor(x => x.EffectiveDate).NotEmpty()
            .WithMessage(ValidationMessages.RequiredFieldMessage("Post Transaction Effective Date"));

        RuleFor(x => x.DepartmentId)
            .SetValidator(model => new DepartmentBalancingValidator(model.DepartmentBalancingStatuses))
            .When(x => x.EffectiveDate.Date == x.CurrentProcessingDate.Date, ApplyConditionTo.AllValidators);
    }
}
