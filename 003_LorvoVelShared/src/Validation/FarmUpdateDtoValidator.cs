/*
 * Adds a check to the shared farm rules that ties the closing date to the opening date.
 */
using FluentValidation;
using LorvoVel.Shared.Dtos.FarmDtos;

namespace LorvoVel.Shared.Validation
{
    public class FarmUpdateDtoValidator : FarmDtoValidator<FarmUpdateDto>
    {
        public FarmUpdateDtoValidator()
        {
            // The rule targets the whole DTO, and WithName files any error under DateClosed. The
            // comparison is strict, so closing on the opening date fails.
            RuleFor(x => x)
                .Must(x => !x.DateClosed.HasValue || x.DateClosed > x.DateOpened)
                .WithName("DateClosed")
                .WithMessage("Date Closed must be newer than Date Opened");
        }
    }
}
