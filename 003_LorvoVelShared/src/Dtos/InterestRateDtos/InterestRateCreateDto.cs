/*
 * Adds nothing to the shared rate fields; it is a separate type for creation.
 */
namespace LorvoVel.Shared.Dtos.InterestRateDtos;

public class InterestRateCreateDto : InterestRateDtoBase
{
}
