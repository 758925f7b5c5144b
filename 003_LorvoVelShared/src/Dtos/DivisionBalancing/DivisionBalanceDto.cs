/*
 * A division's balance of the day: one department's cash and fee figures (or a fee row added by
 * hand), with its cash management details.
 */
using LorvoVel.Shared.Dtos.DepartmentBalancing;

namespace LorvoVel.Shared.Dtos.DivisionBalancing;

public class DivisionBalanceDto
{
    public int Id { get; set; }
    public int? DepartmentId { get; set; }
    public string Name { get; set; }
    public DateOnly ProcessingDate { get; set; }
    public decimal PreviousCashBalance { get; set; }
    public decimal CashManagement { get; set; }
    public decimal Deposits { get; set; }
    public decimal ChecksIssued { get; set; }
    public decimal EscrowDeposits { get; set; }
    public decimal EscrowChecksIssued { get; set; }
    public decimal FeesTakenToday { get; set; }
    public decimal MiscItems { get; set; }
    public decimal PreviousFeeBalance { get; set; }
    public decimal LessFeesTransferred { get; set; }
    public bool IsManuallyCreated { get; set; }
    public bool IsSubmitted { get; set; }
    public bool IsConfirmed { get; set; }
    public List<CashManagementDetailDto> CashManagementDetails { get; set; } = new();
}
