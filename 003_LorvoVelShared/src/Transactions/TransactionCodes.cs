/*
 * Lookup ids the transaction screens refer to by name. Each is one of the ids of
 * TransactionStatusEnum and OperationTypeCode (the fuller names), or of the vendor type lookup.
 */
using LorvoVel.Shared.Dtos.TransactionDtos;

namespace LorvoVel.Shared.Transactions;

public enum TransactionStatusCode
{
    Posted = TransactionStatusEnum.PostedTransaction
}

public enum LookupCode
{
    TransactionStatus_OutstandingEntry = TransactionStatusEnum.PostedTransaction,
    BankTransactionType_GrainSaleSettlement = OperationTypeCode.GrainSaleSettlement
}

public enum VendorTypeCode
{
    GrainMerchandiseScaleTicket = 1
}
