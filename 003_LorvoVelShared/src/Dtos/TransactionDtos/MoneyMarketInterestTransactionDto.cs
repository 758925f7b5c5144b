/*
 * Money market interest earned on a security, posted to the accounts that hold it.
 */
namespace LorvoVel.Shared.Dtos.TransactionDtos;

public class MoneyMarketInterestTransactionDto
{
    public int SecurityId { get; set; }
    public decimal ActualAmount { get; set; }
    public int? ReversalFlagId { get; set; }
    public List<MoneyMarketInterestTransactionItemDto> Items { get; set; } = new();
    public MoneyMarketInterestTransactionMetadataDto Metadata { get; set; }
}
