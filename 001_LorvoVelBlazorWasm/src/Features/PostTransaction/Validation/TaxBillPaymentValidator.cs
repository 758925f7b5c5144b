/*
 * Validates a tax bill payment: the effective date is required, and same-day postings must pass
 * the department balancing check.
 */
using FluentValidation;
using LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels;
using LorvoVel.Shared.Validation;

namespace LorvoVel.BlazorWasm.Features.PostTransaction.Validation
{
    public class TaxBillPaymentValidator : AbstractValidator<TaxBillPaymentTransactionViewModel>
    {
        public TaxBillPaymentValidator()
        {
            RuleFor(x => x.EffectiveDate)
              .NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Post Transaction Effective Date"));

            // Runs only when the effective date's day equals the processing day; the time of day
            // is ignored.
            RuleFor(model => model.DepartmentId).SetValidator(model => new DepartmentBalancingValidator(model.DepartmentBalancingStatuses)).When(model => model.EffectiveDate.Date == model.CurrentProcessingDate.Date);
        }
    }
}
