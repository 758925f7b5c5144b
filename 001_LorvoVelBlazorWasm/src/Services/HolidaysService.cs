/*
 * Holiday client on ApiService with the fixed base /api/v1/holidays, offering search, batch
 * creation and deletion by id. Search and create inspect the envelope's Code whatever the HTTP
 * status. Delete reads the body only for a non-2xx status. API errors go to the handler instead of
 * being raised to the caller.
 */
using System.Net.Http.Json;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Api;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Api;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.Holidays;
using LorvoVel.Shared.Queries;

namespace LorvoVel.BlazorWasm.Services;

public class HolidaysService : ApiService
{
    private const string BaseUrl = "/api/v1/holidays";

    public HolidaysService(HttpClient httpClient, IErrorHandlerAccessor errorHandlerAccessor) : base(httpClient, errorHandlerAccessor) {}

    public async Task<ListResultDto<HolidayDto>> SearchAsync(SearchRequest request)
    {
        using var response  = await HttpClient.PostAsJsonAsync($"{BaseUrl}/search", request);
        var       apiResult = await response.Content.ReadFromJsonAsync<ApiResponse<ListResultDto<HolidayDto>>>();
        if (apiResult != null && apiResult.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(apiResult);
        }

        return apiResult?.Data;
    }

    public async Task CreateHolidaysAsync(IEnumerable<HolidayDto> holidays)
    {
        // The whole collection goes in one request to the base path.
        using var response      = await HttpClient.PostAsJsonAsync($"{BaseUrl}", holidays);
        var       apiResult = await response.Content.ReadFromJsonAsync<ApiResponse>();
        // Nothing is returned, so a failed create is visible only through the handler.
        if (apiResult != null && apiResult.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(apiResult);
        }
    }


    public async Task DeleteAsync(int id)
    {
        // The id travels in the query string, e.g. /api/v1/holidays?id=12, not as a path segment.
        using var response = await HttpClient.DeleteAsync($"{BaseUrl}?id={id}");
        if (!response.IsSuccessStatusCode)
        {
            var apiResponse = await response.Content.ReadFromJsonAsync<ApiResponse<object>>();
            ErrorHandler?.ProcessApiError(apiResponse);
        }
    }
}
