/*
 * Which GL balances a fee schedule shows: an account's, or one farm's of it.
 */
namespace LorvoVel.Shared.Dtos.GLBalanceDtos;

public class FeeScheduleGlBalanceDto
{
    public int AccountId { get; set; }
    public int? FarmId { get; set; }
}
