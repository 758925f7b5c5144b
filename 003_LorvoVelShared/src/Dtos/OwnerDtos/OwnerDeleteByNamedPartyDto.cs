/*
 * Carries one account id and an array of named party ids.
 */
namespace LorvoVel.Shared.Dtos.OwnerDtos;

public class OwnerDeleteByNamedPartyDto
{
    public int AccountId { get; set; }
    public int[] NamedPartyIds { get; set; }
}
