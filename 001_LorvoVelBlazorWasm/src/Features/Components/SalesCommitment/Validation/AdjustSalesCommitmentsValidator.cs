/*
 * Validates the form model for adjusting a sales commitment with FluentValidation. Each required
 * field must be non-empty, and a failure reports the shared required-field message with that
 * field's label. When a location is chosen, the requested bushels must also fit within that
 * location's unpriced inventory.
 */
using FluentValidation;
using LorvoVel.BlazorWasm.Features.Components.SalesCommitment.ViewModels;
using System.Linq;
using LorvoVel.Shared.Validation;

namespace LorvoVel.BlazorWasm.Features.Components.SalesCommitment.Validation
{
    public class AdjustSalesCommitmentsValidator : AbstractValidator<AdjustSalesCommitmentsViewModel>
    {
        public AdjustSalesCommitmentsValidator()
        {
            RuleFor(x => x.SelectedElevatorId)
                .NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Elevator"));

            RuleFor(x => x.SelectedDeliveryLocationId)
                .NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Delivery Location"));

            RuleFor(x => x.Bushels)
                .NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Bushels"));

            RuleFor(x => x.Price)
                .NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Price"));

            RuleFor(x => x.SaleDate)
                .NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Sale Date"));

            RuleFor(x => x.DeliveryMonth)
                .NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Delivery Month"));

            RuleFor(x => x.PayMonth)
                .NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Pay Month"));

            // The inventory check runs only when a location is selected, so a null
            // SelectedLocationId skips it entirely.
            When(x => x.SelectedLocationId.HasValue, () =>
            {
                RuleFor(x => x.Bushels).Must((model, val) =>
                {
                    // Staying at the original location counts the commitment's own original
                    // bushels as available again; for example, 1000 unpriced plus 500 original
                    // allows up to 1500.
                    if (model.SelectedLocationId == model.OriginalLocationId)
                    {
                        var selectedLocationInventory = model.Inventories.First(s => s.LocationId == model.OriginalLocationId).Unpriced;
                        return val <= selectedLocationInventory + model.OriginalBushels;
                    }
                    else
                    {
                        // At a different location only its unpriced amount counts, and First
                        // throws if Inventories has no entry for that location.
                        var selectedLocationInventory = model.Inventories.First(s => s.LocationId == model.SelectedLocationId).Unpriced;
                        return val <= selectedLocationInventory;
                    }
                }).WithMessage("Not enough Inventory to cover this Sale.");
            });
        }
    }
}
