/*
 * Validates the security add or edit view model. Name, security type and GL account are required
 * for every type. Crop year is required only when TypeId is 3, and income GL account only when
 * TypeId is 1. A non-empty internal id is first checked for length and then passed to
 * InternalIdValidator.
 */
using FluentValidation;
using LorvoVel.BlazorWasm.Features.Securities.ViewModels;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.Shared.Validation;

namespace LorvoVel.BlazorWasm.Features.Securities.Validation
{
    /// <summary>
    /// Security Validator
    /// </summary>
    public class SecurityValidator : AbstractValidator<SecurityAddOrEditViewModelBase>
    {
        #region Constructor

        /// <summary>
        /// Creates an instance
        /// </summary>
        /// <param name="securityService">Security Service</param>
        public SecurityValidator(SecurityService securityService)
        {
            // The rule targets the whole model, so WithName labels the failure with the field it
            // concerns.
            RuleFor(x => x).Cascade(CascadeMode.Stop).Must(x => !string.IsNullOrEmpty(x.Name))
                .WithName("Name").WithMessage("Security Name is required");
            // For example, TypeId 3 with no crop year fails, while TypeId 1 with no crop year
            // passes this rule.
            RuleFor(x => x).Must(x => x.CropYear.HasValue).When(x => x.TypeId == 3)
                .WithName("CropYear").WithMessage("Crop Year is required");
            RuleFor(x => x).Must(x => x.IncomeGLAccountId.HasValue).When(x => x.TypeId == 1)
                .WithName("IncomeGLAccountId").WithMessage("Income GLAccount is required");
            // NotEmpty fails on null or a default value, so a TypeId of 0 counts as missing.
            RuleFor(x => x.TypeId).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Security Type"));
            RuleFor(x => x.GLAccountId).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("GL Account"));
            // A null or empty internal id skips these checks and is allowed.
            When(x => !string.IsNullOrEmpty(x.InternalId), () =>
            {
                // With a stop cascade, a ten-character id reports only the length error, and
                // InternalIdValidator does not run.
                RuleFor(x => x.InternalId).Cascade(CascadeMode.Stop).MaximumLength(9).WithName("Security Number")
                    .SetValidator(new InternalIdValidator());
            });
        }

        #endregion
    }
}
