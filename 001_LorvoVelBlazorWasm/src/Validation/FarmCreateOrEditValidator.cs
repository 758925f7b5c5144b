/*
 * Checks the farm create/edit form model. The nested farm DTO runs through its own validator,
 * free-text farm fields get length caps and both dates are required. Cross-field rules compare the
 * closing date with the opening date and tillable acres with total acres, and the last two rules
 * run only for an existing farm whose StatusId is 2.
 */
using FluentValidation;
using LorvoVel.BlazorWasm.ViewModels.Farms;
using LorvoVel.Shared.Dtos.FarmDtos;
using LorvoVel.Shared.Validation;

namespace LorvoVel.BlazorWasm.Validation;

public class FarmCreateOrEditValidator : AbstractValidator<FarmCreateOrEditViewModel>
{
    public FarmCreateOrEditValidator()
    {
        RuleFor(x => x.Farm).SetValidator(new FarmUpdateDtoValidator());
        // Each length message gets the field's current value as well as its label and limit.
        RuleFor(x => x.Farm.FarmName).MaximumLength(40).WithMessage(x => ValidationMessages.MaxLengthMessage("Farm Name", 40, x.Farm.FarmName));
        RuleFor(x => x.Farm.ShortName).MaximumLength(18).WithMessage(x => ValidationMessages.MaxLengthMessage("Short Name", 18, x.Farm.ShortName));
        RuleFor(x => x.Farm.County).MaximumLength(20).WithMessage(x => ValidationMessages.MaxLengthMessage("County", 20, x.Farm.County));
        RuleFor(x => x.Farm.AscsNumber).MaximumLength(9).WithMessage(x => ValidationMessages.MaxLengthMessage("FSA Number", 9, x.Farm.AscsNumber));
        RuleFor(x => x.Farm.Notes).MaximumLength(60).WithMessage(x => ValidationMessages.MaxLengthMessage("Notes", 60, x.Farm.Notes));
        RuleFor(x => x.Farm.GrainMarketInstructions).MaximumLength(60).WithMessage(x => ValidationMessages.MaxLengthMessage("Grain Marketing Instructions", 60, x.Farm.GrainMarketInstructions));
        RuleFor(x => x.TotalValueDate).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Total Value Date"));
        RuleFor(x => x.DateOpened).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Date Opened"));
        // Runs on the whole model so both dates are reachable; an empty close date passes, and a
        // close date equal to the open date fails because the check is strict.
        RuleFor(x => x).Must(x => ((x.DateClosed != null) ? (x.DateClosed > x.DateOpened) : true)).WithName("DateClosed").WithMessage("Date Closed must be newer than Date Opened");
        // Both acre values must be present: Total 100 with Tillable 120 fails, and so does Total
        // 100 with Tillable empty.
        RuleFor(x => x.Farm).Must(x => ((x.TotalAcres ?? 0m) >= (x.TillableAcres ?? 0m) && x.TotalAcres.HasValue && x.TillableAcres.HasValue)).WithMessage("Tillable acres can’t be bigger than Total acres");
        RuleFor(x => x.DateClosed).Must((DateTime? x) => x.HasValue).When(x => (x.Farm.Id != 0 && x.StatusId == 2)).WithName("DateClosed")
            .WithMessage(ValidationMessages.RequiredFieldMessage("Date Closed"));
        RuleFor(x => x.Farm.CloseReasonId).Must((int? x) => x.HasValue).When(x => (x.Farm.Id != 0 && x.StatusId == 2)).WithName("DateClosed")
            .WithMessage(ValidationMessages.RequiredFieldMessage("Close Reason"));
    }
}
