/*
 * Posting code lookup with its posting type and description.
 */
namespace LorvoVel.Shared.Dtos;

public record PostingCodeDto(int Id, string Name, string Code, bool Enabled, int PostingTypeId, string Description)
    : LookupWithEnableDto(Id, Name, Code, Enabled)
{
    // Posting types: 1 RENT (shown on /system-tables as 2), 2 CREDIT/DEBIT, 3 TAX BILL.
    public bool IsDebitCreditTransactionCode => PostingTypeId is 1 or 2;
    public bool IsTaxBillTransactionCode => PostingTypeId == 3;
}
