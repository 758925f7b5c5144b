/*
 * Output variant of a grain sale commitment: its id, the elevator and location names and when it
 * was made.
 */
namespace LorvoVel.Shared.Dtos.CommitmentDtos;

public class CommitmentOutDto : CommitmentBaseDto
{
    public int Id { get; set; }
    public string ElevatorName { get; set; }
    public string LocationName { get; set; }
    public DateTime CreatedDate { get; set; }
}
