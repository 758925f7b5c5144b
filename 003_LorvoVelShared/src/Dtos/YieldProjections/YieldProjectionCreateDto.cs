/*
 * A yield projection to add (Id 0) or adjust, and whether its acres override the farm's tillable
 * acres.
 */
namespace LorvoVel.Shared.Dtos.YieldProjections;

public class YieldProjectionCreateDto : YieldProjectionBaseDto
{
    public bool IsTillableAcresOverridden { get; set; }
}
