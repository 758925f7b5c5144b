/*
 * Applies the shared farm rules to create requests and adds none of its own.
 */
using LorvoVel.Shared.Dtos.FarmDtos;

namespace LorvoVel.Shared.Validation
{
    public class FarmCreateDtoValidator : FarmDtoValidator<FarmCreateDto> { }
}
