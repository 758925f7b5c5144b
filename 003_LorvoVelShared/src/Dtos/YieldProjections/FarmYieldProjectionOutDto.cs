/*
 * A farm of an account with its yield projection for a security (Id 0 where it has none yet),
 * with the farm's name and internal number.
 */
namespace LorvoVel.Shared.Dtos.YieldProjections;

public class FarmYieldProjectionOutDto : YieldProjectionBaseDto
{
    public string FarmName { get; set; }
    public string FarmInternalId { get; set; }
}
