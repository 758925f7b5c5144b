/*
 * One owner's line of an owner distributions transaction.
 */
namespace LorvoVel.Shared.Dtos.TransactionDtos;

public class OwnerDistributionDto
{
}
