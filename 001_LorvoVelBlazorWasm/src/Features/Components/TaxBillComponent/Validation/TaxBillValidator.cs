/*
 * Checks a tax bill view model with FluentValidation before it is accepted. Department, account,
 * farm, taxable acreage, due date, assessed value and amount due must all be non-empty, and the
 * tax year must also fall in a fixed range.
 */
using FluentValidation;
using LorvoVel.BlazorWasm.Features.Components.TaxBillComponent.ViewModels;
using static LorvoVel.Shared.Validation.ValidationMessages;

namespace LorvoVel.BlazorWasm.Features.Components.TaxBillComponent.Validation;

public class TaxBillValidator : AbstractValidator<TaxBillViewModel>
{
    public TaxBillValidator()
    {
        RuleFor(x => x.DepartmentId).NotEmpty().WithMessage(RequiredFieldMessage("Department"));
        RuleFor(x => x.AccountId).NotEmpty().WithMessage(RequiredFieldMessage("Account"));
        RuleFor(x => x.FarmId).NotEmpty().WithMessage(RequiredFieldMessage("Farm"));
        RuleFor(x => x.TaxableAcreageId).NotEmpty().WithMessage(RequiredFieldMessage("Taxable Acreage"));
        RuleFor(x => x.DateDue).NotEmpty();
        RuleFor(x => x.AssessedValue).NotEmpty();
        // Stop cascade runs the range check only after NotEmpty passes, so a zero year gives one
        // error. A year such as 1899 passes NotEmpty but fails Must, and only Must uses the custom
        // message.
        RuleFor(x => x.TaxYear).Cascade(CascadeMode.Stop).NotEmpty().Must(x => x >= 1900 && x <= 2200).WithMessage("Invalid Tax Year is provided");
        RuleFor(x => x.AmountDue).NotEmpty();
    }
}
