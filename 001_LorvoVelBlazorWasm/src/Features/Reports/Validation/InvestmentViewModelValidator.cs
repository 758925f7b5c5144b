/*
 * Uses FluentValidation to require a department id, a selected account and a selected farm on an
 * InvestmentViewModel, giving each failure a required-field message built from the quoted field
 * name.
 */
using FluentValidation;
using LorvoVel.BlazorWasm.Features.InvestmentReturnAnalysis.ViewModels;
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;
using LorvoVel.Shared.Validation;

namespace LorvoVel.BlazorWasm.Features.Reports.Validation;

public class InvestmentViewModelValidator : AbstractValidator<InvestmentViewModel>
{
    public InvestmentViewModelValidator()
    {
        RuleFor(x => x.DepartmentId).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("DepartmentId"));
        RuleFor(x => x.SelectedAccount).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("AccountId"));
        RuleFor(x => x.SelectedFarm).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("FarmId"));
    }
}
