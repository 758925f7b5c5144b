/*
 * Update variant of a single transaction, with its id.
 */
namespace LorvoVel.Shared.Dtos.TransactionDtos;

public class TransactionInDto : TransactionCreateDto
{
    public int Id { get; set; }
}
