/*
 * Update variant of a grain sale commitment, with its id.
 */
namespace LorvoVel.Shared.Dtos.CommitmentDtos;

public class CommitmentUpdateDto : CommitmentBaseDto
{
    public int Id { get; set; }
}
