/*
 * Holds one bank balance or adjustment row. A zero Id makes IsNew true, so Remove deletes the row
 * outright instead of setting IsDeleted.
 */
namespace LorvoVel.BlazorWasm.Features.DivisionBalancing;

public class DivisionBankBalanceItem : IDivisionItem
{
    public int Id { get; set; }
    public string? Name { get; set; }
    public DateOnly ProcessingDate { get; set; }
    public int? BankAccountId { get; set; }
    public string? BankAccountNumber { get; set; }
    public decimal Balance { get; set; }
    public int? AdjustmentTypeId { get; set; }
    public bool IsManuallyCreated { get; set; }
    public bool IsNew => Id == 0;
    public bool IsDeleted { get; set; }
}
