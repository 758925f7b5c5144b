/*
 * Ids the tickler view model and validators compare with: tickler types (as the TicklerType lookup),
 * term frequencies (the renewal terms offered match TicklerUpdateDtoValidator: ids 1 and 3 take 1-12,
 * 2 takes 1-30, 4 none), and the transaction sub types and G.L. account numbers that
 * DebitCreditTransactionValidator checks for a vendor, a security and units.
 */
namespace LorvoVel.BlazorWasm.Features.Ticklers;

public enum TicklerType
{
    PendingTransaction = 1,
    External = 2,
    Internal = 3
}

public enum TicklerFrequency
{
    FiscalYear = 1,
    Weekly = 2,
    Monthly = 3,
    OneTime = 4
}

public enum TransactionTypeEnum
{
    Purchase = 2,
    Sell = 3
}

public enum GLAccountRolesEnum
{
    Securities = 10400,
    Cash = 15000
}
