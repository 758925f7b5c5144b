/*
 * One owner's line of an owner distributions transaction.
 */
namespace LorvoVel.Shared.Dtos.TransactionDtos;

public class OwnerDistributionDto
{
    public int OwnerId { get; set; }
    public decimal CheckAmount { get; set; }
    public string Description { get; set; }
}
