/*
 * Shared general-ledger balance figures for a GL account in a department: fee rate, current
 * balance, PrevMoBal, and total credits and debits. The account and farm ids are nullable, so a
 * balance may belong to neither.
 */
namespace LorvoVel.Shared.Dtos.GLBalanceDtos;

public abstract class GLBalanceBaseDto
{
    public int DepartmentId { get; set; }
    public int? AccountId { get; set; }
    public int GLAccountId { get; set; }
    public int? FarmId { get; set; }
    public decimal FeeRate { get; set; }
    public decimal CurrentBalance { get; set; }
    public decimal PrevMoBal { get; set; }
    public decimal TotalCredit { get; set; }
    public decimal TotalDebit { get; set; }
}
