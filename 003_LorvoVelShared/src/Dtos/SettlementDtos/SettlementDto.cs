/*
 * One settlement line under a commitment: price and bushels, and discount and premium amounts,
 * each with a description. It also has a gross sale description, and an elevator and a location,
 * each as text and as an optional id.
 */
namespace LorvoVel.Shared.Dtos.SettlementDtos;

public class SettlementDto
{
    public int Id { get; set; }
    public int CommitmentId { get; set; }
    public decimal Discount { get; set; }
    public string DiscountDescription { get; set; }
    public decimal Premium { get; set; }
    public string PremiumDescription { get; set; }
    public string GrossSaleDescription { get; set; }
    public decimal Price { get; set; }
    public decimal Bushels { get; set; }
    public string Elevator { get; set; }
    public int? ElevatorId { get; set; }
    public string Location { get; set; }
    public int? LocationId { get; set; }
}
