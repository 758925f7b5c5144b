/*
 * Output variant that adds the full account, farm, security and type records next to the ids and
 * names it inherits.
 */
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Dtos.FarmDtos;
using LorvoVel.Shared.Dtos.SecurityDtos;

namespace LorvoVel.Shared.Dtos.GrainSaleDtos;

public class GrainSaleOutDto : GrainSaleBaseDto
{
    public AccountOutDto Account { get; set; }
    public FarmOutDto Farm { get; set; }
    public SecurityOutDto Security { get; set; }
    public LookupDto Type { get; set; }
}
