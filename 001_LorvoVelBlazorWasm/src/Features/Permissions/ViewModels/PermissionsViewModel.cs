/*
 * Builds a grid of permissions against user groups for a Blazor page, and lets the user toggle a
 * group's permissions or create a new group. InitializeAsync loads the permission lookups sorted
 * by code and then name, sets up the new-group form, and then calls GetPermissionsData, which
 * fetches the groups and builds one row per permission with one flag per group. Every toggle or
 * creation is sent through UserGroupService and is followed by a full reload, so the grid and the
 * new-group checklist are rebuilt from server data after each write. InitializeAsync must run
 * first, because the other methods enumerate Permissions, which is null until then.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.UserGroup;
using Microsoft.AspNetCore.Components.Forms;

namespace LorvoVel.BlazorWasm.Features.Permissions.ViewModels
{
    public class PermissionsViewModel
    {
        private IParentListView _view;
        private readonly LookupService _lookupService;
        private readonly UserGroupService _userGroupService;
        public IList<UserGroupDto> UserGroups { get; private set; } = new List<UserGroupDto>();
        /// <summary>
        /// Holds a deferred OrderBy/ThenBy query, so each enumeration re-sorts the loaded lookup
        /// list.
        /// </summary>
        public IEnumerable<LookupDto> Permissions { get; private set; }
        public List<PermissionWithUserGroupView> PermissionWithUserGroup { get; set; } =
            new List<PermissionWithUserGroupView>();

        public List<PermissionWithValue> NewUserGroupPermissions { get; set; } = new List<PermissionWithValue>();
        public NewUserGroup NewUserGroup { get; set; }
        public EditContext EditContext { get; set; }

        public PermissionsViewModel(UserGroupService userGroupService,
            LookupService lookupService)
        {
            _lookupService = lookupService;
            _userGroupService = userGroupService;
        }

        public async Task InitializeAsync()
        {
            var loadLookupsModel = await _lookupService.GetLookupsAsync();
            Permissions = loadLookupsModel.Permissions
                .OrderBy(x => x.Code)
                .ThenBy(x => x.Name);

            NewUserGroup = new NewUserGroup();
            // Validate in AddNewUserGroup checks the object wrapped here, so replacing
            // NewUserGroup without a new EditContext would validate the old instance.
            EditContext = new EditContext(NewUserGroup);
            await GetPermissionsData();
        }


        public async Task GetPermissionsData()
        {
            var userGroups = await _userGroupService.GetUserGroups();
            var permissionsWithGroups = new List<PermissionWithUserGroupView>();
            UserGroups = userGroups.Select(dto => dto).ToList();

            foreach (var permission in this.Permissions)
            {
                var userGrp = new List<GroupPermission>();

                foreach (var userGroup in UserGroups)
                {
                    userGrp.Add(new GroupPermission
                    {
                        Id = userGroup.Id,
                        GroupName = userGroup.Name,
                        Value = userGroup.PermissionDtos.Exists(perm => perm.Id == permission.Id)
                    });
                }

                permissionsWithGroups.Add(new PermissionWithUserGroupView()
                {
                    Id = permission.Id,
                    Farm = permission.Code,
                    PermissionName = permission.Name,
                    GroupsPermissions = userGrp
                });
            }

            PermissionWithUserGroup = permissionsWithGroups;
            // Rebuilding the checklist after each reload clears any boxes ticked for the previous
            // new group; the NewUserGroup name is left as it was.
            FillNewUserGroupPermissionsList();
        }

        public async Task UpdateUserGroupPermissions(int groupId, int permissionId)
        {
            // First throws InvalidOperationException if groupId is not among the loaded groups.
            var userGroup = UserGroups.First(x => x.Id == groupId);
            var userGroupInDto = new UserGroupInDto()
            {
                Name = userGroup.Name,
                Permissions = userGroup.PermissionDtos
            };

            // Toggles membership: a permission the group already has is removed, and a missing one
            // is added from the lookup data.
            if (userGroupInDto.Permissions.Exists(x => x.Id == permissionId))
            {
                userGroupInDto.Permissions.Remove(userGroupInDto.Permissions.First(x => x.Id == permissionId));
            }
            else
            {
                // Throws if permissionId is not among the loaded lookups.
                var permission = this.Permissions.First(x => x.Id == permissionId);
                userGroupInDto.Permissions.Add(new PermissionDto(permission.Id)
                {
                    Id = permission.Id,
                    Group = permission.Code,
                    Name = permission.Name
                });
            }

            // The whole permission list is sent as the group's new state, and the reload
            // afterwards refreshes UserGroups and the grid from the server.
            await _userGroupService.UpdateAsync(groupId, userGroupInDto);
            await GetPermissionsData();
        }


        public async Task<bool> AddNewUserGroup()
        {
            // If validation fails, nothing is sent and the method returns false, leaving the
            // form's validation messages for the page to show.
            if (EditContext.Validate())
            {
                var permissionDtoList = new List<PermissionDto>();
                foreach (var p in NewUserGroupPermissions)
                {
                    // Only ticked entries become PermissionDtos, so an empty checklist creates a
                    // group with no permissions.
                    if (p.Value)
                    {
                        permissionDtoList.Add(new PermissionDto(p.Id)
                        {
                            Id = p.Id,
                            Group = p.Group,
                            Name = p.Name
                        });
                    }
                }

                var newUserGroupIndto = new UserGroupInDto()
                {
                    Name = this.NewUserGroup.GroupName,
                    Permissions = permissionDtoList
                };

                await _userGroupService.CreateAsync(newUserGroupIndto);

                await GetPermissionsData();
                return true;
            }

            return false;
        }


        /// <summary>
        /// Produces one unticked entry per lookup permission, in the same order as Permissions.
        /// </summary>
        public void FillNewUserGroupPermissionsList()
        {
            NewUserGroupPermissions = new List<PermissionWithValue>();
            foreach (var userGroupPermission in this.Permissions)
            {
                NewUserGroupPermissions.Add(new PermissionWithValue(userGroupPermission.Id)
                {
                    Id = userGroupPermission.Id,
                    Group = userGroupPermission.Code,
                    Name = userGroupPermission.Name,
                    Value = false
                });
            }
        }

        public bool CanEditPermission(UserGroupDto userGroup, int permissionId)
        {
            // The comparison is exact and case-sensitive, so only a group named exactly "Customer"
            // is locked for every permission.
            var isCustomer = userGroup.Name == "Customer";
            var isPermissionEditable = IsPermissionEditable(permissionId);
            if (isCustomer || !isPermissionEditable)
            {
                return false;
            }

            return true;
        }

        public bool IsPermissionEditable(int permissionId)
        {
            // These two ids are locked for every group, whatever CanEditPermission is given.
            if (permissionId == 1503 || permissionId == 1504)
            {
                return false;
            }

            return true;
        }
    }
}
