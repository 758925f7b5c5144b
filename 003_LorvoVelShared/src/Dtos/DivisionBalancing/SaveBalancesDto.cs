/*
 * The division and bank balances to save.
 */
namespace LorvoVel.Shared.Dtos.DivisionBalancing;

public class SaveBalancesDto
{
    public IList<DivisionBalanceDto> DivisionBalances { get; set; }
    public IList<DivisionBankBalanceDto> BankBalances { get; set; }
}
