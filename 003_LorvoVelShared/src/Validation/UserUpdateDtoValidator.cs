/*
 * Shares one rule set between the user create and update validators through a generic base. The
 * generic type must be a UserCreateDto. The two closed subclasses at the end supply the concrete
 * DTO types.
 */
using FluentValidation;
using FluentValidation.Validators;
using LorvoVel.Shared.Dtos.User;
using System;

namespace LorvoVel.Shared.Validation
{
    public class UserUpdateDtoValidator<TUserDto> : AbstractValidator<TUserDto>
        where TUserDto : UserCreateDto
    {
        public UserUpdateDtoValidator()
        {
            RuleFor(x => x.DepartmentId).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Department"));

            RuleFor(x => x.FirstName).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("FirstName"));
            RuleFor(x => x.LastName).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("LastName"));
            // The length check runs only when Initials has non-whitespace text, so null or blank
            // initials pass and "ABCD" fails.
            RuleFor(x => x.Initials).Must(x => x.Length <= 3).WithMessage("Initials should be 3 characters max. ").When(x=>!String.IsNullOrWhiteSpace(x.Initials));

            RuleFor(x => x.Email).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Email"));

            // Kept apart from the NotEmpty rule. AspNetCoreCompatible mode only checks that an "@"
            // appears and is neither the first nor the last character.
            RuleFor(x => x.Email).EmailAddress(EmailValidationMode.AspNetCoreCompatible);
            RuleFor(x => x.UserGroupId).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("UserGroup"));
        }
    }
    public class UserCreateDtoValidator : UserUpdateDtoValidator<UserCreateDto> { }

    public class UserUpdateDtoValidator : UserUpdateDtoValidator<UserUpdateDto> { }
}
