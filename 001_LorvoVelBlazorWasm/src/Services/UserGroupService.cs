/*
 * API client for user groups and the permissions each group holds.
 */
using LorvoVel.BlazorWasm.Api;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.UserGroup;

namespace LorvoVel.BlazorWasm.Services;

public class UserGroupService : EntityFeatureService<UserGroupDto, UserGroupInDto, UserGroupInDto>
{
    public UserGroupService(HttpClient httpClient, IErrorHandlerAccessor errorHandlerAccessor)
        : base(httpClient, "userGroup", errorHandlerAccessor)
    {
    }

    /// <summary>
    /// A null result from GetAllAsync becomes an empty list, so callers never receive null.
    /// </summary>
    public virtual async Task<List<UserGroupDto>> GetUserGroups() => (await GetAllAsync())?.Items ?? new();
}
