/*
 * Shared department rules: Name is required and at most 100 characters. The generic constraint
 * lets update DTOs, which derive from DepartmentCreateDto, reuse the same rules.
 */
using FluentValidation;
using LorvoVel.Shared.Dtos.Department;

namespace LorvoVel.Shared.Validation
{
    public abstract class DepartmentDtoValidator<TDepartmentDto> : AbstractValidator<TDepartmentDto>
        where TDepartmentDto : DepartmentCreateDto
    {
        protected DepartmentDtoValidator()
        {
            RuleFor(x => x.Name).NotEmpty().WithMessage(ValidationMessages.RequiredFieldMessage("Department Name")).MaximumLength(100);
            When(x => !string.IsNullOrEmpty(x.ZipCode) && x.CountryId == 1, () =>
            {
                // Runs only when CountryId is 1 and ZipCode is non-empty. It accepts exactly 5 or
                // 9 digits, so "12345-6789" fails.
                RuleFor(x => x.ZipCode).Matches(@"^\d{5}$|^\d{9}$").WithMessage(ValidationMessages.UsZipCodeFormatMessage("Zip Code"));
            });
        }
    }
}
