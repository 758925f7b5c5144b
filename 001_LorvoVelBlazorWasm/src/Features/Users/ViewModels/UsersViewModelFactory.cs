/*
 * Builds the add and edit form model of a user with the departments and user groups it picks from.
 */
using LorvoVel.BlazorWasm.Services;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.User;

namespace LorvoVel.BlazorWasm.Features.Users.ViewModels;

public class UsersViewModelFactory
{
    private readonly UsersService _usersService;
    private readonly OrgService _orgService;
    private readonly UserGroupService _userGroupService;

    public UsersViewModelFactory(UsersService usersService, OrgService orgService, UserGroupService userGroupService)
    {
        _usersService = usersService;
        _orgService = orgService;
        _userGroupService = userGroupService;
    }

    /// <summary>
    /// A null dto means adding a user; otherwise the user's fields are copied. Departments and user
    /// groups are fetched again on every call, so each opening of the form makes two lookup
    /// requests.
    /// </summary>
    public async Task<UserCreateOrEditViewModel> CreateAsync(UsersViewModel parent, UserOutDto dto)
    {
        // A null bank list becomes empty rather than failing.
        var departments = await _orgService.GetBanksAsync() ?? Enumerable.Empty<BankDto>();
        var userGroups = await _userGroupService.GetUserGroups();
        // The form works on a new UserUpdateDto, so its edits change this copy and not the
        // UserOutDto of the grid row. A new user starts enabled.
        var upsertDto = dto is null
            ? new UserUpdateDto { IsEnabled = true }
            : new UserUpdateDto
            {
                Id = dto.Id, FirstName = dto.FirstName, LastName = dto.LastName, Initials = dto.Initials,
                Email = dto.Email, DisplayName = dto.DisplayName, Phone = dto.Phone, OrganizationName = dto.OrganizationName,
                DepartmentId = dto.DepartmentId, UserGroupId = dto.UserGroupId, NamedPartyId = dto.NamedPartyId, IsEnabled = dto.IsEnabled
            };
        // The parent page view model is handed to the form together with the users service.
        return new UserCreateOrEditViewModel(upsertDto, departments, userGroups, _usersService, parent);
    }
}
