/*
 * Defines FluentValidation rules for the manual check view model: department, account name, date,
 * amount, description and vendor are required, and the date may not fall before the model's
 * current processing date.
 */
using FluentValidation;

namespace LorvoVel.BlazorWasm.Features.Components.ManualCheck.Validation
{
    public class ManualCheckValidator : AbstractValidator<LorvoVel.BlazorWasm.Features.Components.ManualCheck.ViewModels.ManualCheckViewModel>
    {
        public ManualCheckValidator()
        {
            RuleFor(x => x.DepartmentId).NotEmpty().WithMessage(LorvoVel.Shared.Validation.ValidationMessages.RequiredFieldMessage("Department Id"));
            
            RuleFor(x => x.AccountName).NotEmpty().WithMessage(LorvoVel.Shared.Validation.ValidationMessages.RequiredFieldMessage("Account Name"));

            RuleFor(x => x.Date)
                .NotEmpty().WithMessage(LorvoVel.Shared.Validation.ValidationMessages.RequiredFieldMessage("Date"))
                .Must((model, date, x) =>
                {
                    // Only the date parts are compared, so any time on the processing day itself
                    // passes. A failed NotEmpty does not stop this check unless the cascade mode
                    // is changed.
                    return date.Date >= model.CurrentProcessingDate.Date;
                }).WithMessage("Can't be earlier than the current processing date");

            // If Amount is a value type, NotEmpty also rejects its default, such as zero.
            RuleFor(x => x.Amount).NotEmpty().WithMessage(LorvoVel.Shared.Validation.ValidationMessages.RequiredFieldMessage("Amount"));
            RuleFor(x => x.Description).NotEmpty().WithMessage(LorvoVel.Shared.Validation.ValidationMessages.RequiredFieldMessage("Description"));

            RuleFor(x => x.VendorId).NotEmpty().WithMessage(LorvoVel.Shared.Validation.ValidationMessages.RequiredFieldMessage("Vendor Id"));
        }
    }
}
