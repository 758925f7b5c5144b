/*
 * Validates the add-sales-commitment form model with FluentValidation. Seven fields must be
 * non-empty, each using the shared required-field message. For a non-projected farm with a chosen
 * location, bushels are also capped by that location's unpriced inventory minus bushels already
 * committed there.
 */
using FluentValidation;
using LorvoVel.BlazorWasm.Features.Components.SalesCommitment.ViewModels;
using LorvoVel.Shared.Dtos.InventoryDtos;
using LorvoVel.Shared.Validation;

namespace LorvoVel.BlazorWasm.Features.Components.SalesCommitment.Validation;

public class AddSalesCommitmentsValidator : AbstractValidator<AddSalesCommitmentsViewModel>
{
    public AddSalesCommitmentsValidator()
    {
        RuleFor(x => x.SelectedElevator).NotEmpty()
            .WithMessage(ValidationMessages.RequiredFieldMessage("Elevator"));
        RuleFor(x => x.SelectedDeliveryLocation).NotEmpty()
            .WithMessage(ValidationMessages.RequiredFieldMessage("Delivery Location"));
        // NotEmpty also rejects the type's default value, so a bushel count of zero fails.
        RuleFor(x => x.Bushels).NotEmpty()
            .WithMessage(ValidationMessages.RequiredFieldMessage("Bushels"));
        RuleFor(x => x.Price).NotEmpty()
            .WithMessage(ValidationMessages.RequiredFieldMessage("Price"));
        RuleFor(x => x.SaleDate).NotEmpty()
            .WithMessage(ValidationMessages.RequiredFieldMessage("Sale Date"));
        RuleFor(x => x.DeliveryMonth).NotEmpty()
            .WithMessage(ValidationMessages.RequiredFieldMessage("Delivery Month"));
        RuleFor(x => x.PayMonth).NotEmpty()
            .WithMessage(ValidationMessages.RequiredFieldMessage("Pay Month"));
        //IF ACTUAL FARM
        When(x => !x.SelectedFarm.IsProjected && x.SelectedLocation.HasValue, () =>
        {
            // With 10,000 unpriced and 4,000 already committed at the location, up to 6,000
            // passes; First throws if Inventories has no entry for that location.
            RuleFor(x => x.Bushels)
                .LessThanOrEqualTo(x => x.Inventories.First(s => s.LocationId == x.SelectedLocation).Unpriced - x.CommitmentsList.Where(c => c.LocationId == x.SelectedLocation).Sum(w => w.Bushels))
                .WithMessage("Not enough Inventory to cover this Sale.");
        });
    }
}
