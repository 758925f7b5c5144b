/*
 * Creation shape of a user: names, e-mail, department and user group.
 */
namespace LorvoVel.Shared.Dtos.User;

public class UserCreateDto
{
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Initials { get; set; }
    public string Email { get; set; }
    public int DepartmentId { get; set; }
    public int? UserGroupId { get; set; }
    public string DisplayName { get; set; }
    public string Phone { get; set; }
    public string OrganizationName { get; set; }
    public int? NamedPartyId { get; set; }
    public bool IsEnabled { get; set; }
}
