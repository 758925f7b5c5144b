/*
 * Holds the common FluentValidation rules for farm create and update DTOs. Because the generic
 * type must be a FarmCreateDto, one rule set reads the same properties on both DTO types. The
 * constructor registers every rule, so derived validators inherit them and can append more.
 * NotEmpty rejects null, blank text and a property's default value such as zero. The acres
 * comparison runs only when both acre values are present.
 */
using FluentValidation;
using LorvoVel.Shared.Dtos.FarmDtos;

namespace LorvoVel.Shared.Validation
{
    // Use non-empty rule insteal of not null + not empty to use https://docs.fluentvalidation.net/en/latest/built-in-validators.html#error-localization
    // Otherwise message is quering from data annotation or sometimes is empty
    public abstract class FarmDtoValidator<TFarmDto> : AbstractValidator<TFarmDto> where TFarmDto : FarmCreateDto
    {
        protected FarmDtoValidator()
        {
            RuleFor(x => x.FarmName).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Farm Name"));

            RuleFor(x => x.ShortName).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Short Name"));

            // NotEmpty on an id treats its default value as missing, so a state id left at its
            // default fails here.
            RuleFor(x => x.StateId).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("State"));
            RuleFor(x => x.County).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("County"));

            // Guarded so that a missing acre value does not also trip the comparison, because the
            // NotEmpty rules below report missing acres on their own. For example, tillable 120
            // with total 100 fails, and tillable 100 with total 100 passes.
            When(x => x.TillableAcres.HasValue && x.TotalAcres.HasValue, () =>
            {
                RuleFor(x => x.TillableAcres).LessThanOrEqualTo(x => x.TotalAcres)
                    .WithMessage("Tillable acres can’t be bigger than Total acres");
            });

            // Both acre fields are required, so a total of zero fails even though it would pass
            // the comparison above.
            RuleFor(x => x.TotalAcres).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Total Acres"));
            RuleFor(x => x.TillableAcres).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Tillable Acres"));

            RuleFor(x => x.TotalValue).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Total Value"));
            RuleFor(x => x.TotalValueDate).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Total Value Date"));

            RuleFor(x => x.FarmManagerId).Cascade(CascadeMode.Stop).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Farm Manager"));

            RuleFor(x => x.FarmClassId).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Farm Class"));

            RuleFor(x => x.DateOpened).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Date Opened"));

            RuleFor(x => x.StatusId).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Status"));
            RuleFor(x => x.OpenReasonId).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Opened Reason"));
        }
    }
}
