/*
 * Validates department update DTOs with only the rules inherited from DepartmentDtoValidator.
 */
using FluentValidation;
using LorvoVel.Shared.Dtos.Department;

namespace LorvoVel.Shared.Validation
{
    public class DepartmentUpdateDtoValidator : DepartmentDtoValidator<DepartmentUpdateDto>
    {
        public DepartmentUpdateDtoValidator()
        {

        }
    }
}
