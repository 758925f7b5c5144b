/*
 * Output variant of a farm operator: the saved fields with the farm and the operating party.
 */
using LorvoVel.Shared.Dtos.OFACAccountIInfoDtos;
using LorvoVel.Shared.Dtos.FarmDtos;

namespace LorvoVel.Shared.Dtos.FarmOperator;

public class FarmOperatorOutDto : FarmOperatorUpdateDto
{
    public FarmOutDto Farm { get; set; }
    public PartyOutDto Party { get; set; }
    public LookupDto ArrangementCode { get; set; }
    public OFACAccountInfoOutDto OFACAccountInfo { get; set; }
}
