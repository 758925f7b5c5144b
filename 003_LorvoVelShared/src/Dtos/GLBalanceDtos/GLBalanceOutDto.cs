/*
 * Output variant of a general-ledger balance, with its GL account and farm.
 */
using LorvoVel.Shared.Dtos.FarmDtos;
using LorvoVel.Shared.Dtos.GLAccountDtos;

namespace LorvoVel.Shared.Dtos.GLBalanceDtos;

public class GLBalanceOutDto : GLBalanceBaseDto
{
    public int Id { get; set; }
    public GLAccountOutDto GLAccount { get; set; }
    public FarmOutDto Farm { get; set; }
}
