/*
 * One line of a department's cash management details.
 */
namespace LorvoVel.Shared.Dtos.DepartmentBalancing;

/// <summary>
/// This is one security's line in a department's cash management details. It holds yesterday's
/// total, the day's debits and credits, and the total and current figures.
/// </summary>
public class CashManagementDetailDto
{
    public int SecurityId { get; set; }
    public string SecurityName { get; set; }
    public decimal YesterdayTotal { get; set; }
    public decimal Debit { get; set; }
    public decimal Credit { get; set; }
    public decimal Total { get; set; }
    public decimal Current { get; set; }
}
