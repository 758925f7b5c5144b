/*
 * Update variant of the named party record, with its id.
 */
namespace LorvoVel.Shared.Dtos;

public class PartyInDto : PartyDtoBase
{
    public int Id { get; set; }
}
