/*
 * Update variant of a general ledger account, with its id.
 */
namespace LorvoVel.Shared.Dtos.GLAccountDtos;

public class GLAccountInDto
{
    public int Id { get; set; }
}
