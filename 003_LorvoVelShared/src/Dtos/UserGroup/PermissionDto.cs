/*
 * A permission a user group holds: its id, name and the group of permissions it belongs to.
 */
namespace LorvoVel.Shared.Dtos.UserGroup;

public class PermissionDto
{
    public PermissionDto()
    {
    }

    public PermissionDto(int id) => Id = id;

    public int Id { get; set; }
    public string Name { get; set; }
    public string Group { get; set; }
}
