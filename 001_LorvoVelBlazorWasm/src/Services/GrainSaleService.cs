/*
 * Grain sale client adding a summary query: the SearchRequest is posted to /summary and the
 * SummaryModelDto in the envelope is returned.
 */
using System.Net.Http.Json;
using LorvoVel.BlazorWasm.Api;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Api;
using LorvoVel.Shared.Dtos.GrainSaleDtos;
using LorvoVel.Shared.Queries;

namespace LorvoVel.BlazorWasm.Services;

public class GrainSaleService : EntityFeatureService<GrainSaleOutDto, GrainSaleCreateDto, GrainSaleInDto>
{
    public GrainSaleService(HttpClient httpClient, IErrorHandlerAccessor errorHandlerAccessor) : base(httpClient, "grainsale", errorHandlerAccessor) {}

    public async Task<SummaryModelDto> GetGrainSalesSummaryAsync(SearchRequest request)
    {
        var response = await HttpClient.PostAsJsonAsync($"{"/api/v1/"}{EntityEndpoint}{"/summary"}", request);
        var apiResult = await response.Content.ReadFromJsonAsync<ApiResponse<SummaryModelDto>>();
        // A null envelope skips reporting and yields null; a non-Success one is reported and its
        // Data still returned.
        if (apiResult != null && apiResult.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(apiResult);
        }

        return apiResult?.Data;
    }
}
