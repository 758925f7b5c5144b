/*
 * Shared fields of a grain-sale position for one account, farm and security in a department:
 * beginning inventory, percentage sold, average price, bushels and gross sold, free bushels and an
 * officer id. Account and farm each appear as an id, a short name and an internal id.
 */
namespace LorvoVel.Shared.Dtos.GrainSaleDtos;

public class GrainSaleBaseDto
{
    public int DepartmentId { get; set; }
    public int AccountId { get; set; }
    public string AccountShortName { get; set; }
    public string AccountInternalId { get; set; }
    public int FarmId { get; set; }
    public string FarmShortName { get; set; }
    public string FarmInternalId { get; set; }
    public int SecurityId { get; set; }
    public decimal BeginningInventory { get; set; }
    public int TypeId { get; set; }
    public decimal PercentageSold { get; set; }
    public decimal AvgPrice { get; set; }
    public decimal BushelsSold { get; set; }
    public decimal GrossSold { get; set; }
    public decimal FreeBushels { get; set; }
    /// <summary>
    /// Nullable, so an unset amount stays distinct from zero bushels.
    /// </summary>
    public decimal? BushelsToSell { get; set; }
    public bool DiscrMktg { get; set; }
    public int OfficerId { get; set; }
}
