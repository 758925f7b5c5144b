/*
 * A user group and its permissions.
 */
namespace LorvoVel.Shared.Dtos.UserGroup;

public class UserGroupDto
{
    public int Id { get; set; }
    public string Name { get; set; }
    public List<PermissionDto> PermissionDtos { get; set; } = new();
}
