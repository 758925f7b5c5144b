/*
 * Distributions paid to an account's owners as one transaction: the account, the total and one line
 * per owner.
 */
namespace LorvoVel.Shared.Dtos.TransactionDtos;

public class OwnerDistributionsTransactionDto : TransactionBaseDto
{
    public int DepartmentId { get; set; }
    public int AccountId { get; set; }
    public decimal Amount { get; set; }
    public int? TransactionStatusId { get; set; }
    public int? ReversalFlagId { get; set; }
    public DateTime EffectiveDate { get; set; }
    public DateTime? PostDate { get; set; }
    public List<OwnerDistributionDto> OwnerDistributions { get; set; } = new();
}
