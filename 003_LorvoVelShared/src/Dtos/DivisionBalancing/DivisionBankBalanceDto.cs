/*
 * A bank balance of the division of the day: a bank account's balance or an adjustment.
 */
namespace LorvoVel.Shared.Dtos.DivisionBalancing;

public class DivisionBankBalanceDto
{
    public int Id { get; set; }
    public string Name { get; set; }
    public DateOnly ProcessingDate { get; set; }
    public int? BankAccountId { get; set; }
    public string BankAccountNumber { get; set; }
    public decimal Balance { get; set; }
    public int? AdjustmentTypeId { get; set; }
    public bool IsManuallyCreated { get; set; }
}
