/*
 * Interest rate client adding a bulk add-or-update that posts a list of rates to the entity's root
 * path.
 */
using System.Net.Http.Json;
using LorvoVel.BlazorWasm.Api;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Api;
using LorvoVel.Shared.Dtos.InterestRateDtos;

namespace LorvoVel.BlazorWasm.Services;

public class InterestRateService : EntityFeatureService<InterestRateOutDto, InterestRateCreateDto, InterestRateInDto>
{
    public InterestRateService(HttpClient httpClient, IErrorHandlerAccessor errorHandlerAccessor) : base(httpClient, "InterestRate", errorHandlerAccessor) {}

    public async Task<bool> BulkAddUpdate(List<InterestRateInDto> interestRateDtos)
    {
        var        response = await HttpClient.PostAsJsonAsync($"{"/api/v1/"}{EntityEndpoint}", interestRateDtos);
        var        result   = await response.Content.ReadFromJsonAsync<ApiResponse<List<InterestRateOutDto>>>(); 
        if (result != null && result.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(result);
        }
        // Success is judged by HTTP status, not by the envelope Code, so a non-Success code on a
        // 2xx response is reported yet still returns true.
        return response.IsSuccessStatusCode;
    }
}
