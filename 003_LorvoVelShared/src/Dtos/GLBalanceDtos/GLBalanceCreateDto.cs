/*
 * Creation variant of a general-ledger balance.
 */
namespace LorvoVel.Shared.Dtos.GLBalanceDtos;

public class GLBalanceCreateDto : GLBalanceBaseDto
{
}
