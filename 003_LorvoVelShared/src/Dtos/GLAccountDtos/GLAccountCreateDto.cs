/*
 * Creation variant of a general ledger account.
 */
namespace LorvoVel.Shared.Dtos.GLAccountDtos;

public class GLAccountCreateDto
{
}
