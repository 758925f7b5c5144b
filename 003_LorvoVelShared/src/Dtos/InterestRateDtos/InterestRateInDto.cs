/*
 * Adds nothing to the shared rate fields; it is a distinct input type.
 */
namespace LorvoVel.Shared.Dtos.InterestRateDtos;

public class InterestRateInDto : InterestRateDtoBase
{
}
