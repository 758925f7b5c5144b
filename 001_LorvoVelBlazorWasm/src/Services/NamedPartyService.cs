/*
 * Client calls for named parties, built on the generic entity service with the "namedparty"
 * endpoint. It offers lookups for party types and locations, a filtered 1099 export, and an update
 * that reports OFAC blocks. The reads share one pattern: parse an ApiResponse envelope, send
 * non-success codes to the error handler and return Data. The update instead returns a success
 * flag paired with OFAC account details, which are filled only when the server rejects the update
 * with the OFAC-blocked code.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Api;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Api;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.OFACAccountIInfoDtos;

namespace LorvoVel.BlazorWasm.Services;

public class NamedPartyService : EntityFeatureService<PartyOutDto, PartyCreateDto, PartyInDto>
{
    public NamedPartyService(HttpClient httpClient, IErrorHandlerAccessor errorHandlerAccessor)
        : base(httpClient, "namedparty", errorHandlerAccessor)
    {
    }

    public async Task<List<NamedPartyTypeDto>> GetPartyTypeAsync()
    {
        var response =
            await HttpClient.GetAsync(
                $"/api/v1/{EntityEndpoint}/types");
        var apiResult =
            await response.Content.ReadFromJsonAsync<ApiResponse<List<NamedPartyTypeDto>>>();
        if (apiResult.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(apiResult);
        }

        return apiResult.Data;
    }

    public async Task<List<Party1099ExportOutDto>> GetNamedPartiesFor1099Export(DateTime startDate,
        DateTime endDate, int? departmentId, decimal? minAmount, decimal? maxAmount)
    {
        // The nullable filters go in as they are, possibly null. CreateQueryString decides how
        // they and the dates appear in the query string.
        var queryParams =
            new Dictionary<string, object>
            {
                { "startDate", startDate },
                { "endDate", endDate },
                { "departmentId", departmentId },
                { "minAmount", minAmount },
                { "maxAmount", maxAmount },
            };

        var uri = $"{ApiPathPrefix}/{EntityEndpoint}/export-1099?{CreateQueryString(queryParams, true)}";

        var response = await HttpClient.GetAsync(uri);
        var apiResult = await response.Content.ReadFromJsonAsync<ApiResponse<List<Party1099ExportOutDto>>>();
        // The null-forgiving operator only silences the compiler warning and adds no runtime
        // check.
        if (apiResult!.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(apiResult);
        }

        return apiResult.Data;
    }

    public async Task<(bool, OFACAccountInfoOutDto)> UpdateAsyncWithOFAC(int id, PartyInDto entity)
    {
        var uri = $"{ApiPathPrefix}/{EntityEndpoint}?id={id}";

        var response = await HttpClient.PutAsJsonAsync(uri, entity);
        var apiResult = await response.Content.ReadFromJsonAsync<ApiResponse<object>>();

        // A failed status with a parsed envelope is split by its code. An OFAC block yields the
        // account details, and any other code goes to the error handler with no details.
        if (apiResult != null && response.IsSuccessStatusCode == false)
        {
            if (apiResult.Code == ApiResponseCode.OFACBlockedAccount)
            {
                // Because Data is typed as object, it arrives as a JsonElement. Its JSON text is
                // deserialized again into the OFAC DTO, and the Web defaults match camelCase
                // property names without regard to case.
                var data = JsonSerializer.Deserialize<OFACAccountInfoOutDto>(apiResult.Data.ToString(),
                    new JsonSerializerOptions(JsonSerializerDefaults.Web));
                return (false, data);
            }
            else
            {
                ErrorHandler?.ProcessApiError(apiResult);
                return (false, null);
            }
        }

        // A successful update carries no OFAC details.
        return (true, null);
    }

    public async Task<List<LocationDto>> GetLocations()
    {
        var response =
            await HttpClient.GetAsync(
                $"/api/v1/{EntityEndpoint}/locations");
        var apiResult =
            await response.Content.ReadFromJsonAsync<ApiResponse<List<LocationDto>>>();
        if (apiResult.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(apiResult);
        }

        // Unlike the other lookups in this class, a null Data here is replaced by an empty list.
        return apiResult.Data ?? new List<LocationDto>();
    }
}
