/*
 * Fields of a farm's yield projection for one security: the account and farm, the acres, the
 * estimated yield and the owner's percent.
 */
namespace LorvoVel.Shared.Dtos.YieldProjections;

public class YieldProjectionBaseDto
{
    public int Id { get; set; }
    public int AccountId { get; set; }
    public int FarmId { get; set; }
    public int SecurityId { get; set; }
    public decimal Acres { get; set; }
    public decimal EstimatedYield { get; set; }
    public decimal OwnerPercent { get; set; }
}
