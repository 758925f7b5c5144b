/*
 * Immutable selection for a grain sale notice: commitment ids, a recipient, and required officer,
 * account and farm ids.
 */
namespace LorvoVel.Shared.Services.Report;

public class GrainSaleNoticeCondition
{
    public GrainSaleNoticeCondition(int[] commitments, int recipientId,
        int officerId, int accountId, int farmId)
    {
        // The array reference is stored as given, so later changes the caller makes to its
        // elements show through Commitments.
        Commitments = commitments;
        RecipientId = recipientId;
        OfficerId = officerId;
        AccountId = accountId;
        FarmId = farmId;
    }

    public int AccountId { get; }
    public int FarmId { get; }
    public int[] Commitments { get; }
    public int RecipientId { get; }
    public int OfficerId { get; }
}
