/*
 * GL balance client, built with "fee-schedule" passed to the base constructor, adding a bulk
 * update and a review lookup. The bulk update sends a PUT to /list and succeeds only on a 2xx
 * status, reading the body just when it fails. The review posts a FeeScheduleGlBalanceDto to
 * /review. It reports a non-Success envelope and returns its Data, or null when the body
 * deserializes to null.
 */
using System.Net.Http.Json;
using LorvoVel.BlazorWasm.Api;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Api;
using LorvoVel.Shared.Dtos.FarmOperator;
using LorvoVel.Shared.Dtos.GLBalanceDtos;

namespace LorvoVel.BlazorWasm.Services;


public class GLBalanceService : EntityFeatureService<GLBalanceOutDto, GLBalanceCreateDto, GLBalanceInDto>
{
    public GLBalanceService(HttpClient httpClient, IErrorHandlerAccessor errorHandlerAccessor) : base(httpClient, "fee-schedule", errorHandlerAccessor) {}

    public virtual async Task<bool> UpdateAsync(ICollection<GLBalanceInDto> items)
    {
        var response = await HttpClient.PutAsJsonAsync($"{"/api/v1/"}{EntityEndpoint}{"/list"}", items);
        if (!response.IsSuccessStatusCode)
        {
            var apiResult = await response.Content.ReadFromJsonAsync<ApiResponse<object>>();
            ErrorHandler?.ProcessApiError(apiResult);
            // False only after reporting; true means the whole list came back with a 2xx status.
            return false;
        }

        return true;
    }
    public async Task<ICollection<GLBalanceOutDto>> GetFeeScheduleGlBalancesAsync(FeeScheduleGlBalanceDto feeScheduleGlBalanceDto)
    {
        var response = await HttpClient.PostAsJsonAsync($"{"/api/v1/"}{EntityEndpoint}{"/review"}", feeScheduleGlBalanceDto);
        var apiResult = await response.Content.ReadFromJsonAsync<ApiResponse<ICollection<GLBalanceOutDto>>>();
        if (apiResult != null && apiResult.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(apiResult);
        }

        return apiResult?.Data;
    }
}
