/*
 * Requires BudgetYear to be set and non-zero; null or 0 fails validation.
 */
using FluentValidation;
using LorvoVel.BlazorWasm.Features.Budgeting.ViewModels;

namespace LorvoVel.BlazorWasm.Features.Budgeting.Validators;

public class UpdateBudgetFactorsViewModelValidator: AbstractValidator<UpdateBudgetFactorsViewModel>
{
    public UpdateBudgetFactorsViewModelValidator()
    {
        RuleFor(x => x.BudgetYear)
            .NotEmpty();
    }
}
