/*
 * Update variant of a general-ledger balance, with its id.
 */
namespace LorvoVel.Shared.Dtos.GLBalanceDtos;

public class GLBalanceInDto : GLBalanceBaseDto
{
    public int Id { get; set; }
}
