/*
 * Extends the generic entity service for taxable acreage with two GET queries: a count for one id
 * and a list of used states. Each reads an ApiResponse envelope and passes non-success codes to
 * the optional error handler.
 */
using LorvoVel.BlazorWasm.Api;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Api;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.TaxableAcreageDtos;
using System.Net.Http.Json;

namespace LorvoVel.BlazorWasm.Services;

/// <summary>Taxable acreage CRUD, plus count and used-state listing.</summary>
public class TaxableAcreageService : EntityFeatureService<TaxableAcreageOutDto, TaxableAcreageCreateDto, TaxableAcreageInDto>
{
    public TaxableAcreageService(HttpClient httpClient, IErrorHandlerAccessor errorHandlerAccessor) : base(httpClient, "taxableacreage", errorHandlerAccessor)
    {
    }

    /// <summary>GET /api/v1/taxableacreage/{id}/count — returns the taxable acreage count for the given id.</summary>
    public async Task<int> GetTaxableAcreageCountAsync(int id)
    {
        var httpRes = await HttpClient.GetAsync($"{ApiPathPrefix}/{EntityEndpoint}/{id}/count");
        var apiResponse = await httpRes.Content.ReadFromJsonAsync<ApiResponse<int>>();
        if (apiResponse.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(apiResponse);
        }
        return apiResponse.Data;
    }

    /// <summary>GET /api/v1/taxableacreage/{accountId}/states — returns the used states as lookups; optional accountId scope.</summary>
    public async Task<List<LookupDto>> GetUsedStates(int? accountId = null)
    {
        // A null accountId becomes 0, so GetUsedStates() with no argument requests
        // {ApiPathPrefix}/{EntityEndpoint}/0/states rather than dropping the segment.
        var httpRes = await HttpClient.GetAsync($"{ApiPathPrefix}/{EntityEndpoint}/{accountId.GetValueOrDefault()}/states");
        var apiResponse = await httpRes.Content.ReadFromJsonAsync<ApiResponse<List<LookupDto>>>();
        if (apiResponse.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(apiResponse);
        }
        // A missing Data payload is replaced by an empty list, so callers can enumerate the result
        // even after an error was reported.
        return apiResponse.Data ?? new List<LookupDto>();
    }
}
