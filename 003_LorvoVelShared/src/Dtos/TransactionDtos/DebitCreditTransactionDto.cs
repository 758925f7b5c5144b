/*
 * A debit and credit pair posted as one transaction: the two GL accounts, amount and units,
 * account, farm, security and vendor, dates and posting options.
 */
namespace LorvoVel.Shared.Dtos.TransactionDtos;

public class DebitCreditTransactionDto : TransactionBaseDto
{
    public int DepartmentId { get; set; }
    public int AccountId { get; set; }
    public int? FarmId { get; set; }
    public int DebitGLAccountId { get; set; }
    public int? DebitGLAccountTypeId { get; set; }
    public int CreditGLAccountId { get; set; }
    public int? CreditGLAccountTypeId { get; set; }
    public decimal Amount { get; set; }
    public decimal? Units { get; set; }
    public int? SecurityId { get; set; }
    public int? VendorId { get; set; }
    public int? PostingCodeId { get; set; }
    public int? TransactionSubTypeId { get; set; }
    public int? TransactionStatusId { get; set; }
    public int? ReversalFlagId { get; set; }
    public string Description { get; set; }
    public string InvoiceNumber { get; set; }
    public DateTime EffectiveDate { get; set; }
    public DateTime? PostDate { get; set; }
    public bool BulkPost { get; set; }
    public bool NonCheckItem { get; set; }
    public bool SuppressFee { get; set; }
    public int? DebitGLAccountType { get; set; }
    public int? CreditGLAccountType { get; set; }
}
