/*
 * Request carrying farm class ids, a percent change in value and a department id.
 */
using System.Collections.Generic;

namespace LorvoVel.Shared.Dtos.LandDtos;

public class LandInDto
{
    public List<int> FarmClassIds { get; set; }
    public double PercentChangeInValue { get; set; }
    public int DepartmentId { get; set; }
}
