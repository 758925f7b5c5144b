/*
 * Validates a bare id string in two steps: the id must be letters and digits only, and then its
 * check digit must pass CheckDigit.HasValidCheckDigit.
 */
using FluentValidation;
using LorvoVel.Shared.Utilities;

namespace LorvoVel.Shared.Validation
{
    public class InternalIdValidator : AbstractValidator<string>
    {
        private static string InternalIdFormat = "^[A-Za-z0-9]+$";

        public InternalIdValidator()
        {
            // Cascade Stop skips the check-digit test once the format fails, so "AB-12" reports
            // only the format message.
            RuleFor(x => x).Cascade(CascadeMode.Stop).Matches(InternalIdFormat)
                .WithMessage("Number has invalid format. It must contain no special characters.").Must(CheckDigit.HasValidCheckDigit)
                .WithMessage("Invalid check digit entered. System will correct");
        }
    }
}
