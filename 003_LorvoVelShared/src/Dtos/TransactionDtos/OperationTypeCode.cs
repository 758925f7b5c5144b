/*
 * The operation types a transaction sequence is posted with (the ids of the operation type
 * lookup). Ids 2 and 8 are kinds the screens never edit.
 */
namespace LorvoVel.Shared.Dtos.TransactionDtos;

public enum OperationTypeCode
{
    DebitCredit = 1,
    OwnerDistribution = 3,
    Patronage = 4,
    TaxPayment = 5,
    GrainSaleSettlement = 6,
    MoneyMarketInterest = 7
}
