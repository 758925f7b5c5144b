/*
 * A bank balance of the division of the day.
 */
namespace LorvoVel.Shared.Dtos.DivisionBalancing;

public class DivisionBankBalanceDto
{
    public int Id { get; set; }
}
