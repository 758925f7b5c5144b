/*
 * Client calls for inventory records, built on the generic entity service, which receives the
 * "inventory" endpoint segment. The two batch methods post a whole list in one request and report
 * only whether the HTTP status was a success. The list query reads an ApiResponse envelope, sends
 * non-success codes to the error handler and still returns the envelope's Data.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Api;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Api;
using LorvoVel.Shared.Dtos.InventoryDtos;

namespace LorvoVel.BlazorWasm.Services;

public class InventoryService : EntityFeatureService<InventoryOutDto, InventoryInDto, InventoryAdjustmentDto>
{
    public InventoryService(HttpClient httpClient, IErrorHandlerAccessor errorHandlerAccessor)
        : base(httpClient, "inventory", errorHandlerAccessor)
    {
    }

    public async Task<bool> CreateBatchAsync(IList<InventoryInDto> entity)
    {
        // The response body is ignored, so a success status alone makes the batch count as saved.
        return (await HttpClient.PostAsJsonAsync(
                $"/api/v1/{EntityEndpoint}", entity))
            .IsSuccessStatusCode;
    }

    public async Task<bool> AdjustBatchAsync(IList<InventoryAdjustmentDto> entity)
    {
        return (await HttpClient.PostAsJsonAsync(
                $"/api/v1/{EntityEndpoint}/adjust", entity))
            .IsSuccessStatusCode;
    }

    public async Task<ICollection<InventoryOutDto>> GetInventoriesList(int accountId, int securityId, int farmId)
    {
        // For example, account 3, security 7 and farm 2 produce
        // list?accountId=3&securityId=7&farmId=2 after the prefix and endpoint.
        var uri = $"{ApiPathPrefix}/{EntityEndpoint}/list?accountId={accountId}&securityId={securityId}&farmId={farmId}";
        var response = await HttpClient.GetAsync(uri);
        var apiResult = await response.Content.ReadFromJsonAsync<ApiResponse<IList<InventoryOutDto>>>();
        if (apiResult.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(apiResult);
        }

        return apiResult.Data;
    }
}
