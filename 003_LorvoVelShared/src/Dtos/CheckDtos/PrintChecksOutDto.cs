/*
 * The printed checks of a print run.
 */
namespace LorvoVel.Shared.Dtos.CheckDtos;

public class PrintChecksOutDto
{
    public List<int> CheckNumbers { get; set; } = new();
    public List<int> BulkPostedCheckNumber { get; set; } = new();
}
