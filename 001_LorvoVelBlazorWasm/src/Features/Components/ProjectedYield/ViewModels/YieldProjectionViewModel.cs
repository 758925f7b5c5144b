/*
 * Grid row for one farm: the projection base DTO's fields plus the farm's name and internal id.
 */
using LorvoVel.Shared.Dtos.YieldProjections;

namespace LorvoVel.BlazorWasm.Features.Components.ProjectedYield.ViewModels;

public class YieldProjectionViewModel : YieldProjectionBaseDto
{
    public string FarmName { get; set; }
    public string FarmInternalId { get; set; }
}
