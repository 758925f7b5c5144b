/*
 * API client for projected yields: the farms of an account with their projection for a security,
 * and adding or adjusting several projections at once.
 */
using System.Net.Http.Json;
using LorvoVel.BlazorWasm.Api;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Api;
using LorvoVel.Shared.Dtos.YieldProjections;

namespace LorvoVel.BlazorWasm.Services;

public class YieldProjectionService : ApiService
{
    /// <summary>
    /// Built from constants, so ApiPathPrefix must itself be a compile-time constant.
    /// </summary>
    private const string Endpoint = ApiPathPrefix + "/yieldProjection";

    public YieldProjectionService(HttpClient httpClient, IErrorHandlerAccessor errorHandlerAccessor)
        : base(httpClient, errorHandlerAccessor)
    {
    }

    public async Task<List<FarmYieldProjectionOutDto>> GetFarmsWithYields(int accountId, int securityId)
    {
        // Both ids go into the query string. For example, account 5 and security 12 give
        // "farms?accountId=5&securityId=12".
        var response = await HttpClient.GetAsync($"{Endpoint}/farms?accountId={accountId}&securityId={securityId}");
        var apiResponse = await response.Content.ReadFromJsonAsync<ApiResponse<List<FarmYieldProjectionOutDto>>>();

        // A non-success code is passed to the error handler if one is set, but the method carries
        // on and still returns.
        if (apiResponse.Code != ApiResponseCode.Success)
            ErrorHandler?.ProcessApiError(apiResponse);

        // Null data becomes an empty list.
        return apiResponse.Data ?? new();
    }

    public async Task<bool> AddAdjustYieldProjections(List<YieldProjectionCreateDto> yieldProjections)
    {
        // The whole list is posted in one request.
        var response = await HttpClient.PostAsJsonAsync(Endpoint, yieldProjections);
        // Only the HTTP status decides success. The body is not read on success.
        if (response.IsSuccessStatusCode)
            return true;

        // On failure, the body is read as an ApiResponse and handed to the error handler, and then
        // false is returned.
        ErrorHandler?.ProcessApiError(await response.Content.ReadFromJsonAsync<ApiResponse<object>>());
        return false;
    }
}
