/*
 * Fields of a grain sale commitment: farm, security, bushels and price, elevator and delivery
 * location, and its dates.
 */
namespace LorvoVel.Shared.Dtos.CommitmentDtos;

public abstract class CommitmentBaseDto
{
    public int FarmId { get; set; }
    public int SecurityId { get; set; }
    public decimal Bushels { get; set; }
    public decimal Price { get; set; }
    public int ElevatorId { get; set; }
    public int? LocationId { get; set; }
    public int DeliveryLocationId { get; set; }
    public DateTime SaleDate { get; set; }
    public DateTime DeliveryMonth { get; set; }
    public DateTime PayDate { get; set; }
}
