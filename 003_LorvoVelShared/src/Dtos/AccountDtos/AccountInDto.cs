/*
 * Update variant of the account record, with its id.
 */
namespace LorvoVel.Shared.Dtos.AccountDtos;

public class AccountInDto : AccountBaseDto
{
    public int Id { get; set; }
}
