/*
 * A division's balance of the day.
 */
using LorvoVel.Shared.Dtos.DepartmentBalancing;

namespace LorvoVel.Shared.Dtos.DivisionBalancing;

public class DivisionBalanceDto
{
    public int Id { get; set; }
    public List<CashManagementDetailDto> CashManagementDetails { get; set; } = new();
}
