/*
 * Creation variant of a grain sale commitment.
 */
namespace LorvoVel.Shared.Dtos.CommitmentDtos;

public class CommitmentCreateDto : CommitmentBaseDto
{
}
