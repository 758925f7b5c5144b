/*
 * Farm client built on EntityFeatureService with "farm" passed to the base constructor, adding a
 * farm count, the farms of an account and farms with yields. Each call builds its URL from the
 * inherited ApiPathPrefix and EntityEndpoint and deserializes an ApiResponse envelope. A
 * non-Success code is reported to the handler, and the data is returned anyway.
 */
using LorvoVel.BlazorWasm.Api;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Api;
using LorvoVel.Shared.Dtos.FarmDtos;
using System.Net.Http.Json;

namespace LorvoVel.BlazorWasm.Services;

public class FarmService : EntityFeatureService<FarmOutDto, FarmCreateDto, FarmUpdateDto>
{
    public FarmService(HttpClient httpClient, IErrorHandlerAccessor errorHandlerAccessor) : base(httpClient, "farm", errorHandlerAccessor) {}

    public async Task<int> GetFarmsCountAsync(int id)
    {
        var response = await HttpClient.GetAsync($"{ApiPathPrefix}/{EntityEndpoint}/{id}/farms/count");

        var apiResult = await response.Content.ReadFromJsonAsync<ApiResponse<int>>();
        if (apiResult.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(apiResult);
        }
        // If the envelope carries no Data, the int deserializes as 0.
        return apiResult.Data;
    }

    public async Task<ICollection<FarmOutDto>> GetAccountFarmsAsync(int accountId)
    {
        var response = await HttpClient.GetAsync($"{ApiPathPrefix}/{EntityEndpoint}/{accountId}/account/farms");
        var       apiResult = await response.Content.ReadFromJsonAsync<ApiResponse<ICollection<FarmOutDto>>>();
        if (apiResult.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(apiResult);
        }

        // Unlike the count and with-yields calls, this one falls back to an empty list.
        return apiResult.Data ?? new List<FarmOutDto>();
    }

    public async Task<ICollection<FarmWithYieldDto>> GetFarmsWithYield(int accountId, int securityId, bool full = true)
    {
        // The bool formats as "True" or "False", e.g. accountId=5&securityId=7&full=True.
        var queryString = $"{ApiPathPrefix}/{EntityEndpoint}/with-yields?accountId={accountId}&securityId={securityId}&full={full}";
        var response = await HttpClient.GetAsync(queryString);
        var result = await response.Content.ReadFromJsonAsync<ApiResponse<IList<FarmWithYieldDto>>>();

        if (result.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(result);
        }

        // No fallback here, so a missing Data comes back as null.
        return result.Data;
    }
}
