/*
 * Output variant of a general-ledger balance.
 */
namespace LorvoVel.Shared.Dtos.GLBalanceDtos;

public class GLBalanceOutDto : GLBalanceBaseDto
{
    public int Id { get; set; }
}
