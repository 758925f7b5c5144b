/*
 * Creation variant of a single transaction.
 */
namespace LorvoVel.Shared.Dtos.TransactionDtos;

public class TransactionCreateDto : TransactionBaseDto
{
}
