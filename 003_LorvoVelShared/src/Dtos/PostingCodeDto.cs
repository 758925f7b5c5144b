/*
 * Posting code lookup with its posting type and description.
 */
namespace LorvoVel.Shared.Dtos;

public record PostingCodeDto(int Id, string Name, string Code, bool Enabled, int PostingTypeId, string Description)
    : LookupWithEnableDto(Id, Name, Code, Enabled)
{
    public bool IsDebitCreditTransactionCode { get; init; }
    public bool IsTaxBillTransactionCode { get; init; }
}
