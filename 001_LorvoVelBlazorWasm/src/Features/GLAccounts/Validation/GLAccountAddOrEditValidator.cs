/*
 * Validates the add/edit GL account form with FluentValidation. Number, type, name and non-farm
 * level are required, and a tax worksheet is required only for taxable accounts. The number must
 * not belong to another account, which is checked by a search through the GL account service.
 */
using FluentValidation;
using LorvoVel.BlazorWasm.Features.GLAccounts.ViewModels;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.Shared.Queries;
using LorvoVel.Shared.Validation;

namespace LorvoVel.BlazorWasm.Features.GLAccounts.Validation
{
    public class GLAccountAddOrEditValidator : AbstractValidator<GLAccountAddOrEditViewModel>
    {
        public GLAccountAddOrEditValidator(GLAccountService glAccountService)
        {
            // The rule targets the whole model so the uniqueness check can read both Number and
            // Id. Cascade Stop skips the service search when Number has no value.
            RuleFor(x => x)
                .Cascade(CascadeMode.Stop)
                .Must(x => x.Number.HasValue)
                .WithName("Number")
                .WithMessage(ValidationMessages.RequiredFieldMessage("GL Account Number"))
                .MustAsync(async (model, cancellation) => {
                    var request = new SearchRequest(filters: new() {
                        new("Number", "eq", model.Number)
                    });
                    var response = await glAccountService.SearchAsync(request);
                    // Matches with the model's own Id are ignored. For example, editing account 5
                    // while keeping its number 1000 passes when the search returns only account 5.
                    var anyMatches = response.Items.Any(i => i.Id != model.Id);
                    return anyMatches == false;
                })
                .WithName("Number")
                .WithMessage("GL Account Number must be unique");

            RuleFor(x => x.TypeId)
                .NotEmpty()
                .WithMessage(ValidationMessages.RequiredFieldMessage("GL Account Type"));

            RuleFor(x => x.Name)
                .NotEmpty()
                .WithMessage(ValidationMessages.RequiredFieldMessage("GL Account Name"));

            RuleFor(x => x.NonFarmLevelId)
                .NotEmpty()
                .WithMessage(ValidationMessages.RequiredFieldMessage("Non-Farm Level"));

            // When Taxable is false this rule is skipped, so an empty worksheet is allowed.
            RuleFor(x => x.TaxWorksheetId)
                .Must(x => x.HasValue)
                .When(x => x.Taxable)
                .WithMessage(ValidationMessages.RequiredFieldMessage("Tax Worksheet"));
        }
    }
}
