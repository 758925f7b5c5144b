/*
 * Adds an enabled flag to the shared rate fields.
 */
namespace LorvoVel.Shared.Dtos.InterestRateDtos;

public class InterestRateOutDto : InterestRateDtoBase
{
    public bool Enabled { get; set; }
}
