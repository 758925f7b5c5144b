/*
 * Creation variant of the account record.
 */
namespace LorvoVel.Shared.Dtos.AccountDtos;

public class AccountCreateDto : AccountBaseDto
{
}
