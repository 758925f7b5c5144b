/*
 * Validates the user form: the user's fields by the shared user rules, and the party of a
 * customer-portal user.
 */
using FluentValidation;
using LorvoVel.Shared.Validation;

namespace LorvoVel.BlazorWasm.Features.Users.ViewModels;

public class UserCreateOrEditViewModelValidator : AbstractValidator<UserCreateOrEditViewModel>
{
    public UserCreateOrEditViewModelValidator()
    {
        RuleFor(x => x.Dto).SetValidator(new UserUpdateDtoValidator());
        RuleFor(x => x.SelectedPartyId).NotEmpty().When(x => x.IsUserCustomerPortal).WithMessage(ValidationMessages.RequiredFieldMessage("Party"));
    }
}
