/*
 * Output variant of a general-ledger balance.
 */
using LorvoVel.Shared.Dtos.GLAccountDtos;

namespace LorvoVel.Shared.Dtos.GLBalanceDtos;

public class GLBalanceOutDto : GLBalanceBaseDto
{
    public int Id { get; set; }
    public GLAccountOutDto GLAccount { get; set; }
}
