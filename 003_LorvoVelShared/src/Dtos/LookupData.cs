/*
 * The fields of a lookup row that the system tables edit; each table uses some of them.
 */
namespace LorvoVel.Shared.Dtos;

public class LookupData
{
    public string Name { get; set; }
    public string Code { get; set; }
    public bool Enabled { get; set; }
    public int? CategoryId { get; set; }
    public int? LotTypeId { get; set; }
    public int? PostingTypeId { get; set; }
    public string PostingDescription { get; set; }
    public bool ExcludeFromDiscIrs { get; set; }
}
