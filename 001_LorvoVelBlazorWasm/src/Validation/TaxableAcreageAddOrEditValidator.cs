/*
 * Defines the FluentValidation rules for adding or editing a taxable acreage. They cover required
 * ids and fields, maximum text lengths, a range and decimal precision for acreage, a length limit
 * for section, and a US zip code format.
 */
using FluentValidation;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.TaxableAcreages;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.Shared.Validation;

namespace LorvoVel.BlazorWasm.Validation;

public class TaxableAcreageAddOrEditValidator : AbstractValidator<TaxableAcreageAddOrEditViewModel>
{
    public TaxableAcreageAddOrEditValidator(TaxableAcreageService taxableAcreageService)
    {
        RuleFor(x => x.AccountId)
            .NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Account"));
        
        RuleFor(x => x.FarmId)
            .NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Farm"));
        
        RuleFor(x => x.CountyPartyId)
            .NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("County"));

        RuleFor(x => x.ParcelNumber)
            .NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Parcel Number"))
            .MaximumLength(16).WithMessage(x => ValidationMessages.MaxLengthMessage("Parcel Number", 16, x.ParcelNumber));

        RuleFor(x => x.NumberOfAcres)
            .InclusiveBetween(0, 999999999).WithMessage(ValidationMessages.InclusiveBetweenMessage("No. of Acres", 0, 999999999))
            .PrecisionScale(9, 3, false).WithMessage(ValidationMessages.DecimalPrecisionMessage("No. of Acres", 3, 9));

        RuleFor(x => x.StateId)
            .NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("State"));

        RuleFor(x => x.ZipCode)
            .NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Zip Code"));

        RuleFor(x => x.TownshipName)
            .MaximumLength(20).WithMessage(x => ValidationMessages.MaxLengthMessage("Township Name", 20, x.TownshipName));

        RuleFor(x => x.TownshipNumber)
            .MaximumLength(9).WithMessage(x => ValidationMessages.MaxLengthMessage("Township Number", 9, x.TownshipNumber));

        RuleFor(x => x.Section)
            .Must(x => (x.HasValue ? x.Value.ToString().Length : 0) <= 7).WithMessage(ValidationMessages.IntPrecisionMessage("Section", 7));

        RuleFor(x => x.Range)
            .MaximumLength(3).WithMessage(x => ValidationMessages.MaxLengthMessage("Range", 3, x.Range));

        RuleFor(x => x.LegalDescription)
            .MaximumLength(60).WithMessage(x => ValidationMessages.MaxLengthMessage("Legal Description", 60, x.LegalDescription));

        // Accepts exactly 5 or 9 digits with no hyphen: 12345 and 123456789 pass, 12345-6789
        // fails. Empty values skip this check because the earlier NotEmpty rule already reports
        // them.
        RuleFor(x => x.ZipCode)
            .Matches("^\\d{5}$|^\\d{9}$").WithMessage(ValidationMessages.UsZipCodeFormatMessage("Zip Code"))
            .When(x => !string.IsNullOrEmpty(x.ZipCode));
    }
}
