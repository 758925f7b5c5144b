/*
 * Fetches the bank list with a GET, passes a non-success ApiResponse code to the error handler,
 * and still returns whatever Data came back.
 */
using LorvoVel.BlazorWasm.Api;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Domain;
using LorvoVel.Shared.Api;
using LorvoVel.Shared.Dtos;
using System.Net.Http.Json;

namespace LorvoVel.BlazorWasm.Services;

public class OrgService : ApiService
{
    public OrgService(HttpClient httpClient, IErrorHandlerAccessor errorHandlerAccessor)
        : base(httpClient, errorHandlerAccessor)
    {
    }
    /// <summary>
    /// Virtual, so a subclass can replace the fetch; no arguments or filters are sent.
    /// </summary>
    public virtual async Task <IEnumerable<BankDto>> GetBanksAsync()
    {
        var result = await HttpClient.GetAsync($"/api/v1/banks");
        var apiResponse = await result.Content.ReadFromJsonAsync<ApiResponse<IEnumerable<BankDto>>>();
        if (apiResponse.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(apiResponse);
        }

        return apiResponse.Data;
    }

}
