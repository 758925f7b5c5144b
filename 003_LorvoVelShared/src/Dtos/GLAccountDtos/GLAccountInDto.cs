/*
 * Update variant of a general ledger account: its id and the fields of the creation variant.
 */
namespace LorvoVel.Shared.Dtos.GLAccountDtos;

public class GLAccountInDto : GLAccountCreateDto
{
    public int Id { get; set; }
}
