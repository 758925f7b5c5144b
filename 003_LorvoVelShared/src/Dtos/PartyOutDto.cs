/*
 * Output variant of the named party record: its id and internal number.
 */
namespace LorvoVel.Shared.Dtos;

public class PartyOutDto : PartyDtoBase
{
    public int Id { get; set; }
    public string InternalId { get; set; }
}
