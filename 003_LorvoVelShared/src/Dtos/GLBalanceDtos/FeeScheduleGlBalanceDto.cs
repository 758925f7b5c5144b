/*
 * Which GL balances a fee schedule shows: an account's (only its account-level balances where
 * AccountLevel is set), or one farm's of it, optionally only those of some GL account numbers.
 */
namespace LorvoVel.Shared.Dtos.GLBalanceDtos;

public class FeeScheduleGlBalanceDto
{
    public FeeScheduleGlBalanceDto()
    {
    }

    public FeeScheduleGlBalanceDto(int accountId, IEnumerable<int> glAccountNumbers, bool accountLevel)
    {
        AccountId = accountId;
        GlAccountNumbers = glAccountNumbers.ToList();
        AccountLevel = accountLevel;
    }

    public int AccountId { get; set; }
    public int? FarmId { get; set; }
    public List<int> GlAccountNumbers { get; set; }
    public bool AccountLevel { get; set; }
}
