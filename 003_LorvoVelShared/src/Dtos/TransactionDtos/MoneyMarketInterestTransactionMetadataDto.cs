/*
 * What a money market interest transaction was worked out from, kept to edit it later: the
 * security, the period, the estimated and actual interest and each account's share.
 */
using LorvoVel.Shared.Dtos.MoneyMarketDtos;

namespace LorvoVel.Shared.Dtos.TransactionDtos;

public class MoneyMarketInterestTransactionMetadataDto
{
    public int SecurityId { get; set; }
    public DateTime DateFrom { get; set; }
    public DateTime DateTo { get; set; }
    public decimal EstimatedInterest { get; set; }
    public decimal ActualInterest { get; set; }
    public ICollection<AccountInterestDto> AccountInterests { get; set; } = new List<AccountInterestDto>();
}
