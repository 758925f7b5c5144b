/*
 * Rows of the permissions page: a permission with one checkbox value per user group, and a
 * permission with the single value picked for a new user group.
 */
namespace LorvoVel.BlazorWasm.Features.Permissions;

public class PermissionWithUserGroupView
{
    public int Id { get; set; }
    public string Farm { get; set; }
    public string PermissionName { get; set; }
    public List<GroupPermission> GroupsPermissions { get; set; } = new();
}

public class GroupPermission
{
    public int Id { get; set; }
    public string GroupName { get; set; }
    public bool Value { get; set; }
}

public class PermissionWithValue
{
    public PermissionWithValue(int id) => Id = id;

    public int Id { get; set; }
    public string Group { get; set; }
    public string Name { get; set; }
    public bool Value { get; set; }
}
