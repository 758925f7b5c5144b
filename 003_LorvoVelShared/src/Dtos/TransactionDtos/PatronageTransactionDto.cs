/*
 * A co-op patronage dividend posted as one transaction: the cash debits and taxable credits with
 * their descriptions.
 */
namespace LorvoVel.Shared.Dtos.TransactionDtos;

/// <summary>
/// Cash debits and taxable credits sit in fixed named fields rather than a list of lines, so each
/// side always has exactly these two entries.
/// </summary>
public class PatronageTransactionDto : TransactionBaseDto
{
    public int DepartmentId { get; set; }
    public int AccountId { get; set; }
    public int? FarmId { get; set; }
    public int? VendorId { get; set; }
    public int? TransactionStatusId { get; set; }
    public int? ReversalFlagId { get; set; }
    public DateTime EffectiveDate { get; set; }
    public DateTime? PostDate { get; set; }
    /// <summary>
    /// Passed with the transaction to skip the fee for it.
    /// </summary>
    public bool SuppressFee { get; set; }
    /// <summary>
    /// Each amount here is paired with the description field of the same suffix below; a line left
    /// at 0 still travels as 0.
    /// </summary>
    public decimal DebitAmount_CashAccount10000 { get; set; }
    public decimal DebitAmount_CashAccount15000 { get; set; }
    public decimal CreditAmount_TaxableGrainPatronage { get; set; }
    public decimal CreditAmount_TaxableSupplies { get; set; }
    /// <summary>
    /// Text for the line whose amount field carries the same suffix above.
    /// </summary>
    public string DebitDescription_CashAccount10000 { get; set; }
    public string DebitDescription_CashAccount15000 { get; set; }
    public string CreditDescription_TaxableGrainPatronage { get; set; }
    public string CreditDescription_TaxableSupplies { get; set; }
}
