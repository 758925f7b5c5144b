/*
 * Mutable data holder of a check number, a system date and a run date.
 */
namespace LorvoVel.Shared.Services.Report;

public class BulkPostDetailDto
{
    public int CheckNumber { get; set; }
    public DateTime SystemDate { get; set; }
    public DateTime RunDate { get; set; }
}
