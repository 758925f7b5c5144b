/*
 * API client for users: the signed-in user, user lists filtered by department and role, the
 * "closed account" placeholder user, the Operations group users, and the usual entity calls.
 */
using System.Net.Http.Json;
using LorvoVel.BlazorWasm.Api;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Api;
using LorvoVel.Shared.Dtos.User;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;

namespace LorvoVel.BlazorWasm.Services;

public class UsersService : EntityFeatureService<UserOutDto, UserCreateDto, UserUpdateDto>
{
    public UsersService(HttpClient httpClient, IErrorHandlerAccessor errorHandlerAccessor)
        : base(httpClient, "user", errorHandlerAccessor)
    {
    }

    /// <summary>
    /// The signed-in user, or null for a visitor who has not signed in (no access token yet).
    /// </summary>
    public virtual async Task<UserOutDto> GetCurrentUser()
    {
        try
        {
            return await GetDataAsync<UserOutDto>("currentUser");
        }
        catch (AccessTokenNotAvailableException)
        {
            return null;
        }
    }

    public virtual Task<UserOutDto> GetClosedAccount() => GetDataAsync<UserOutDto>("closedAccount");

    public virtual Task<List<UserOutDto>> GetUsersForTransactionsAsync() => GetDataAsync<List<UserOutDto>>("operationsGroup");

    public virtual Task<List<UserOutDto>> GetUsersAsync(string userRole = null, bool? includeDisabled = null) =>
        GetUsersAsync(null, userRole, includeDisabled);

    public virtual Task<List<UserOutDto>> GetUsersAsync(int? departmentId, string userRole, bool? includeDisabled = null)
    {
        var query = CreateQueryString(new Dictionary<string, object>
        {
            ["departmentId"] = departmentId,
            ["userRole"] = userRole,
            ["includeDisabled"] = includeDisabled
        });
        return GetDataAsync<List<UserOutDto>>($"list?{query}");
    }

    private async Task<T> GetDataAsync<T>(string path)
    {
        var response = await HttpClient.GetAsync($"{ApiPathPrefix}/{EntityEndpoint}/{path}");
        var apiResponse = await response.Content.ReadFromJsonAsync<ApiResponse<T>>();

        if (apiResponse.Code != ApiResponseCode.Success)
            ErrorHandler?.ProcessApiError(apiResponse);

        return apiResponse.Data;
    }
}
