/*
 * Reads and writes securities through the generic entity service and adds one query that fetches
 * the securities of a single security type. A non-success API code is passed to the optional error
 * handler.
 */
using LorvoVel.BlazorWasm.Api;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Api;
using LorvoVel.Shared.Dtos.SecurityDtos;
using System.Net.Http.Json;

namespace LorvoVel.BlazorWasm.Services;

/// <summary>Security CRUD, plus listing by security type.</summary>
public class SecurityService : EntityFeatureService<SecurityOutDto, SecurityCreateDto, SecurityInDto>
{
    public SecurityService(HttpClient httpClient, IErrorHandlerAccessor errorHandlerAccessor) : base(httpClient, "security", errorHandlerAccessor)
    {
    }

    /// <summary>GET /api/v1/security/type/{securityTypeId} — returns securities for the given security type.</summary>
    public virtual async Task<ICollection<SecurityOutDto>> GetSecuritiesAsync(int securityTypeId)
    {
        string url = $"{ApiPathPrefix}/{EntityEndpoint}/type/{securityTypeId}";
        var httpRes = await HttpClient.GetAsync(url);
        var apiResponse = await httpRes.Content.ReadFromJsonAsync<ApiResponse<ICollection<SecurityOutDto>>>();
        // A failing code is reported but does not stop the method, so the Data from the same
        // response is still returned to the caller.
        if (apiResponse.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(apiResponse);
        }
        return apiResponse.Data;
    }
}
