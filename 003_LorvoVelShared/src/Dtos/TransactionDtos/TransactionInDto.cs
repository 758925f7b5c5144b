/*
 * Update variant of a single transaction, with its id.
 */
namespace LorvoVel.Shared.Dtos.TransactionDtos;

public class TransactionInDto : TransactionBaseDto
{
    public int Id { get; set; }
}
