/*
 * Checks a debit/credit transaction form before posting, with all FluentValidation rules set up
 * once in the constructor. Several rules validate the whole model but report under a property
 * name, so the error shows on that field. Department balancing is checked only on the current
 * processing date.
 */
using FluentValidation;

using LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels;
using LorvoVel.Shared.Validation;

namespace LorvoVel.BlazorWasm.Features.PostTransaction.Validation;

public class DebitCreditTransactionValidator : AbstractValidator<DebitCreditTransactionAddViewModel>
{
    public DebitCreditTransactionValidator()
    {
        // Because of CascadeMode.Stop, the "accounts must differ" check runs only once the debit
        // account id is filled in, so an empty id gives just the required-field message.
        RuleFor(x => x).Cascade(CascadeMode.Stop)
            .ChildRules(v => v.RuleFor(x => x.DebitGLAccountId).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Debit GL Account")))
            .Must(x => x.DebitGLAccountId != x.CreditGLAccountId)
            .WithName("DebitGLAccountId")
            .WithMessage(ValidationMessages.GLAccountsMustBeDifferent);

        // Same check as the debit rule, reported under the credit field, so a debit/credit
        // mismatch is flagged on both inputs.
        RuleFor(x => x).Cascade(CascadeMode.Stop)
            .ChildRules(v => v.RuleFor(x => x.CreditGLAccountId).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Credit GL Account")))
            .Must(x => x.DebitGLAccountId != x.CreditGLAccountId)
            .WithName("CreditGLAccountId")
            .WithMessage(ValidationMessages.GLAccountsMustBeDifferent);

        RuleFor(x => x)
            .Must(x => x.VendorId.HasValue)
            .When(x => x.TransactionSubTypeId == 2)
            .WithName("VendorId")
            .WithMessage((_) => ValidationMessages.RequiredFieldMessage("Vendor"));

        RuleFor(x => x)
            .Must(x => x.SecurityId.HasValue)
            .When(x => x.TransactionSubTypeId == 3)
            .WithName("SecurityId")
            .WithMessage((_) => ValidationMessages.RequiredFieldMessage("Security"));

        // This also requires a security when the debit account number is 10400 and the credit is
        // 15000, whatever the subtype, and it reports apart from the subtype 3 rule.
        RuleFor(x => x)
            .Must(x => x.SecurityId.HasValue)
            .When(x => x.DebitGLAccountNumber == 10400 && x.CreditGLAccountNumber == 15000)
            .WithName("SecurityId")
            .WithMessage((_) => ValidationMessages.RequiredFieldMessage("Security"));

        RuleFor(x => x)
            .Must(x => x.Units.HasValue)
            .When(x => x.TransactionSubTypeId == 3)
            .WithName("Units")
            .WithMessage((_) => ValidationMessages.RequiredFieldMessage("Units"));

        // This is the units version of the 10400/15000 pairing rule above.
        RuleFor(x => x)
            .Must(x => x.Units.HasValue)
            .When(x => x.DebitGLAccountNumber == 10400 && x.CreditGLAccountNumber == 15000)
            .WithName("Units")
            .WithMessage((_) => ValidationMessages.RequiredFieldMessage("Units"));

        RuleFor(x => x.EffectiveDate).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Post Transaction Effective Date"));
        RuleFor(x => x.OperationTypeId).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Post Transaction Operation Type"));
        RuleFor(x => x.DepartmentId).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Post Transaction Department"));
        RuleFor(x => x.AccountId).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Post Transaction Account"));

        // A new balancing validator is built for each model from its own statuses. Comparing only
        // .Date ignores the time of day.
        RuleFor(x => x.DepartmentId).SetValidator(model => new DepartmentBalancingValidator(model.DepartmentBalancingStatuses)).When(model => model.EffectiveDate.Date == model.CurrentProcessingDate.Date);
    }
}
