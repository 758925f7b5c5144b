/*
 * A yield projection of a farm's crop: the security (crop), the crop year and the projected
 * acres and yield.
 */
namespace LorvoVel.Shared.Dtos.YieldProjections;

public class YieldProjectionOutDto
{
    public int Id { get; set; }
    public int FarmId { get; set; }
    public int SecurityId { get; set; }
    public int CropYear { get; set; }
    public decimal Acres { get; set; }
    public decimal YieldPerAcre { get; set; }
}
