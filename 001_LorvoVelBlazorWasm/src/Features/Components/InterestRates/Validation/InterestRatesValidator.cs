/*
 * Validates the interest-rates form model with FluentValidation: a security and unit must be
 * chosen, Date To is required, neither date may pass the current processing date, and the range
 * must run forward and span at most 35 days.
 */
using FluentValidation;

using LorvoVel.BlazorWasm.Features.Components.InterestRates.ViewModels;
using LorvoVel.Shared.Validation;

using System;

namespace LorvoVel.BlazorWasm.Features.Components.InterestRates.Validation;

public class InterestRatesValidator : AbstractValidator<InterestRatesViewModel>
{
    public InterestRatesValidator()
    {
        RuleFor(x => x.ChosenSecurityId)
            .NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Security Id"));

        // Date From is optional; each check has its own When, so the processing-date cap runs only
        // when it is set and the ordering check only when both dates are.
        RuleFor(x => x.DateFrom)
            .Must((model, val) => DateOnly.FromDateTime(val!.Value) <= model.CurrentProcessingDate)
            .WithMessage((model) => ValidationMessages.DayBeforeSetDayMessage("Date From", model.CurrentProcessingDate))
            .When(x => x.DateFrom.HasValue == true, ApplyConditionTo.CurrentValidator)
            .LessThanOrEqualTo(x => x.DateTo)
            .WithMessage("Date From should be before Date To. ")
            .When(x => x.DateFrom.HasValue == true && x.DateTo.HasValue == true, ApplyConditionTo.CurrentValidator);

        // The Stop cascade means an empty Date To reports only the required message. For example,
        // a Date From of 1 March allows a Date To up to 5 April, and 6 April fails.
        RuleFor(x => x.DateTo)
            .Cascade(CascadeMode.Stop)
            .NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Date To"))
            .Must((model, val) => DateOnly.FromDateTime(val!.Value) <= model.CurrentProcessingDate)
            .WithMessage("Date To should not exceed current Date. ")
            .When(x => x.DateTo.HasValue == true, ApplyConditionTo.CurrentValidator)
            .LessThanOrEqualTo(x => x.DateFrom!.Value.AddDays(35))
            .WithMessage($"Date To should be at most {35} days after Date From. ")
            .When(x => x.DateFrom.HasValue == true && x.DateTo.HasValue == true, ApplyConditionTo.CurrentValidator);

        RuleFor(x => x.ChosenUnit)
            .NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Units"));
    }
}
