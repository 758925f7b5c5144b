/*
 * Output shape of a user: its fields, display name, department and user group.
 */
using LorvoVel.Shared.Dtos.UserGroup;

namespace LorvoVel.Shared.Dtos.User;

public class UserOutDto : UserUpdateDto
{
    public string Name { get; set; }
    public BankDto Department { get; set; }
    public UserGroupDto UserGroup { get; set; }
    public DateTime CreatedDate { get; set; }
    public DateTime LastModifiedDate { get; set; }
    public DateTime? LastActiveDate { get; set; }
}
