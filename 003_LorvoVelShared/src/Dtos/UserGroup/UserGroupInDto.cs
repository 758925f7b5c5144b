/*
 * A user group to create or update: its name and the permissions it holds.
 */
namespace LorvoVel.Shared.Dtos.UserGroup;

public class UserGroupInDto
{
    public string Name { get; set; }
    public List<PermissionDto> Permissions { get; set; } = new();
}
