/*
 * A saved transaction sequence as one document: its operation type and the details of that type
 * (only the one that matches OperationTypeCode is filled).
 */
using LorvoVel.Shared.Dtos.SettlementDtos;

namespace LorvoVel.Shared.Dtos.TransactionDtos;

public class TransactionDetailsDto
{
    public OperationTypeCode OperationTypeCode { get; set; }
    public DebitCreditTransactionDto DebitCreditTransaction { get; set; }
    public OwnerDistributionsTransactionDto OwnerDistribution { get; set; }
    public PatronageTransactionDto PatronageTransaction { get; set; }
    public TaxBillTransactionDetailsDto TaxBillTransactionDetailsDto { get; set; }
    public SettlementTransactionDto GrainSaleSettlementTransactionDto { get; set; }
    public MoneyMarketInterestTransactionDto MoneyMarketInterestTransactionDto { get; set; }
}
