/*
 * Update shape of a user, with its id.
 */
namespace LorvoVel.Shared.Dtos.User;

public class UserUpdateDto : UserCreateDto
{
    public int Id { get; set; }
}
