/*
 * A division's balance of the day.
 */
namespace LorvoVel.Shared.Dtos.DivisionBalancing;

public class DivisionBalanceDto
{
    public int Id { get; set; }
}
