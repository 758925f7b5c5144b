/*
 * Output variant of the named party record: its id and internal number.
 */
namespace LorvoVel.Shared.Dtos;

public class PartyOutDto : PartyDtoBase
{
    public int Id { get; set; }
    public string InternalId { get; set; }
    public LookupDto Status { get; set; }
    public List<int> OwnersIds { get; set; }
    public List<int> InterestedPartiesIds { get; set; }
    public List<int> FarmOperatorsIds { get; set; }
    public List<NamedPartyTypeDto> Types { get; set; }
}
