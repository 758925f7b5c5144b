/*
 * Client-side wrapper for the division balance endpoints that reads division and bank balances,
 * saves and deletes balances, and confirms them. The two reads deserialize an ApiResponse envelope
 * whatever the HTTP status. They pass a non-Success code to the inherited ErrorHandler and still
 * return the data, or an empty sequence. The three writes check only the HTTP status through
 * HandleErrorAsync, which reads the body only on failure. Every response is disposed by a using
 * declaration once its body has been read.
 */
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using LorvoVel.BlazorWasm.Api;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Api;
using LorvoVel.Shared.Dtos.DivisionBalancing;

namespace LorvoVel.BlazorWasm.Services;

public class DivisionBalancingService : ApiService
{
    /// <summary>
    /// Shared by the get, save and delete calls; the bank-balances and confirm calls use their own
    /// literal paths.
    /// </summary>
    private const string BaseUrl = "/api/v1/divisions/balances";

    public DivisionBalancingService(HttpClient httpClient, IErrorHandlerAccessor errorHandlerAccessor) : base(httpClient, errorHandlerAccessor) {}

    public async Task<IEnumerable<DivisionBalanceDto>> GetDivisionBalancesAsync()
    {
        using HttpResponseMessage response = await HttpClient.GetAsync(BaseUrl);
        ApiResponse<IEnumerable<DivisionBalanceDto>>? apiResult = await response.Content.ReadFromJsonAsync<ApiResponse<IEnumerable<DivisionBalanceDto>>>();
        if (apiResult.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(apiResult);
        }
        // Falling back to an empty sequence lets callers enumerate the result even after an error
        // has been reported.
        return apiResult.Data ?? Enumerable.Empty<DivisionBalanceDto>();
    }

    public async Task<IEnumerable<DivisionBankBalanceDto>> GetBankBalancesAsync()
    {
        using HttpResponseMessage response = await HttpClient.GetAsync("/api/v1/divisions/bank-balances");
        ApiResponse<IEnumerable<DivisionBankBalanceDto>>? apiResult = await response.Content.ReadFromJsonAsync<ApiResponse<IEnumerable<DivisionBankBalanceDto>>>();
        if (apiResult.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(apiResult);
        }
        return apiResult.Data ?? Enumerable.Empty<DivisionBankBalanceDto>();
    }

    public async Task<bool> SaveAsync(SaveBalancesDto payload)
    {
        using HttpResponseMessage resp = await HttpClient.PostAsJsonAsync(BaseUrl, payload);
        // True for a 2xx status; false once the error body has been handed to the handler.
        return await HandleErrorAsync(resp);
    }

    public async Task DeleteAsync(DeleteBalancesDto payload)
    {
        // HttpClient.DeleteAsync takes no content, so the request is built by hand with a JSON
        // body; JsonSerializer.Serialize with default options keeps the declared property-name
        // casing, unlike the camelCase that PostAsJsonAsync writes.
        var json = JsonSerializer.Serialize(payload);
        using var message = new HttpRequestMessage(HttpMethod.Delete, BaseUrl)
        {
            Content = new StringContent(json, Encoding.UTF8, "application/json")
        };
        using HttpResponseMessage resp = await HttpClient.SendAsync(message);
        // The bool is discarded, so a caller learns of a failed delete only through the handler.
        await HandleErrorAsync(resp);
    }

    public async Task ConfirmAsync()
    {
        using HttpResponseMessage resp = await HttpClient.PostAsync("/api/v1/divisions/balances/confirm", null);
        await HandleErrorAsync(resp);
    }

    /// <summary>
    /// On a 2xx status the body is never read; otherwise it is parsed as a plain ApiResponse for
    /// the handler.
    /// </summary>
    private async Task<bool> HandleErrorAsync(HttpResponseMessage response)
    {
        if (!response.IsSuccessStatusCode)
        {
            ApiResponse? apiResponse = await response.Content.ReadFromJsonAsync<ApiResponse>();
            ErrorHandler?.ProcessApiError(apiResponse);
            return false;
        }
        return true;
    }
}
