/*
 * Checks a farm operator update: required ids, percent range, lease dates and notes length.
 */
using FluentValidation;
using LorvoVel.Shared.Dtos.FarmOperator;

namespace LorvoVel.Shared.Validation
{
    public class FarmOperatorDtoValidation : AbstractValidator<FarmOperatorUpdateDto>
    {
        public FarmOperatorDtoValidation()
        {
            // NotEmpty rejects the property type's default value, such as 0 or null, so an unset
            // id fails.
            RuleFor(x => x.FarmId).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Farm"));
            RuleFor(x => x.PartyId).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Party"));
            RuleFor(x => x.ArrangementCodeId).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Arrangement Code"));
            // Both ends are inclusive, so 0 and 100 pass and 100.01 fails.
            RuleFor(x => x.OperatorPercent).Must(x => x >= 0 && x <= 100).WithMessage("Operator Percent should be between 0 and 100");
            // The rule runs on the whole object so it can read both dates, and WithName reports it
            // under LeaseRenewalDate. Only dates are compared, so a renewal later on the signing
            // day still passes.
            RuleFor(x => x).Must(x =>x.LeaseRenewalDate == null || x.LeaseRenewalDate.Value.Date >= x.DateLeaseSigned.Date).WithName("LeaseRenewalDate").WithMessage("Lease Renewal Date cannot be earlier than Date Lease Signed");
            RuleFor(x => x.Notes).MaximumLength(60).WithMessage(x => ValidationMessages.MaxLengthMessage("Notes", 60, x.Notes));
        }
    }
}
