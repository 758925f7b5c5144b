/*
 * The ids of the division and bank balances to delete.
 */
namespace LorvoVel.Shared.Dtos.DivisionBalancing;

public class DeleteBalancesDto
{
    public IList<int> DivisionBalanceIds { get; set; }
    public IList<int> BankBalanceIds { get; set; }
}
