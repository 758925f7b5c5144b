/*
 * Creation variant of the named party record.
 */
namespace LorvoVel.Shared.Dtos;

public class PartyCreateDto : PartyDtoBase
{
}
