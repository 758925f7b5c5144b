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

    // Equal when these fields are: the projected yield screen sends only rows that differ from those loaded.
    public override bool Equals(object obj) => obj is YieldProjectionBaseDto o
        && (Id, AccountId, FarmId, SecurityId, Acres, EstimatedYield, OwnerPercent) == (o.Id, o.AccountId, o.FarmId, o.SecurityId, o.Acres, o.EstimatedYield, o.OwnerPercent);

    public override int GetHashCode() => HashCode.Combine(Id, AccountId, FarmId, SecurityId, Acres, EstimatedYield, OwnerPercent);
}
