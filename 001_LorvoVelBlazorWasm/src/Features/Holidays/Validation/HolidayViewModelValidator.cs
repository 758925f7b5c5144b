/*
 * FluentValidation rules checked when the form's EditContext validates: type, date and, for type
 * 2, security must be set, and the date must be a weekday not already in DisabledDates.
 */
using System;
using System.Linq;
using FluentValidation;
using LorvoVel.BlazorWasm.Features.Holidays.Components;
using LorvoVel.Shared.Validation;

namespace LorvoVel.BlazorWasm.Features.Holidays.Validation;

public class HolidayViewModelValidator : AbstractValidator<AddHolidayForm>
{
    public HolidayViewModelValidator()
    {
        RuleFor(m => m.TypeId)
            .NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Holiday Type"));

        RuleFor(h => h.Date)
            .NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Date"));

        // The duplicate check runs only on weekdays; weekends are in DisabledDates too, so a
        // weekend pick would otherwise get this message on top of the weekend one.
        When(h => h.Date.DayOfWeek != DayOfWeek.Saturday && h.Date.DayOfWeek != DayOfWeek.Sunday, () =>
        {
            RuleFor(h => h.Date)
                .Must((model, date) => model.DisabledDates.All(d => d != date))
                .WithMessage("The date is already added.");
        });
            
        RuleFor(h => h.Date)
            .Must((_, date) => date.DayOfWeek != DayOfWeek.Saturday && date.DayOfWeek != DayOfWeek.Sunday)
            .WithMessage("Holiday can not be a weekend date.");

        When(h => h.TypeId == 2, () =>
            RuleFor(h => h.SecurityId)
                .NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Security")));
    }
}
