/*
 * Output variant of the account record: its id, internal number, status and the records that
 * belong to it.
 */
using LorvoVel.Shared.Dtos.FarmDtos;

namespace LorvoVel.Shared.Dtos.AccountDtos;

public class AccountOutDto : AccountBaseDto
{
    public int Id { get; set; }
    public string InternalId { get; set; }
    public LookupDto AccountStatus { get; set; }
    public ICollection<FarmOutDto> Farms { get; set; } = new List<FarmOutDto>();
}
