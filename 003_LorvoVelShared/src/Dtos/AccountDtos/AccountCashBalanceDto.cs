/*
 * An account's cash: the cash on hand and the cash invested in its money market.
 */
namespace LorvoVel.Shared.Dtos.AccountDtos;

public class AccountCashBalanceDto
{
    public decimal Cash { get; set; }
    public decimal InvestedCash { get; set; }
    public decimal TotalCash { get; set; }
    public decimal FutureDated { get; set; }
}
