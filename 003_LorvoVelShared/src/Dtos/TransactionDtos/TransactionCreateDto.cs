/*
 * Creation variant of a single transaction: department, account, farm, GL account, amount,
 * dates, posting code and status.
 */
namespace LorvoVel.Shared.Dtos.TransactionDtos;

public class TransactionCreateDto : TransactionBaseDto
{
    public int DepartmentId { get; set; }
    public int AccountId { get; set; }
    public int? FarmId { get; set; }
    public int GLAccountId { get; set; }
    public decimal Amount { get; set; }
    public string Description { get; set; }
    public int? PostingCodeId { get; set; }
    public int? VendorId { get; set; }
    public int? TransactionStatusId { get; set; }
    public int? ReversalFlagId { get; set; }
    public DateTime EffectiveDate { get; set; }
    public DateTime? PostDate { get; set; }
}
