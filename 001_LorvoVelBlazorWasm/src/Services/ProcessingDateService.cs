using LorvoVel.BlazorWasm.Api;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Api;
using LorvoVel.Shared.Dtos.DivisionBalancing;
using LorvoVel.Shared.Dtos.Org;
using Microsoft.Extensions.Http;
using System.Net.Http.Json;

namespace LorvoVel.BlazorWasm.Services;

/// <summary>App processing date, previous fiscal year lookup, and end-of-day / start-of-day process control.</summary>
public class ProcessingDateService : ApiService
{
    public ProcessingDateService(HttpClient httpClient, IErrorHandlerAccessor errorHandlerAccessor) : base(httpClient, errorHandlerAccessor)
    {
        HttpClient.Timeout = TimeSpan.FromMinutes(5);
    }

    /// <summary>GET /api/v1/processing-date — returns app processing date, or empty DTO if not yet set.</summary>
    public virtual async Task<ProcessingDateDto> GetProcessingDateAsync()
    {
        var apiResponse = await HttpClient.GetFromJsonAsync<ApiResponse<ProcessingDateDto>>("/api/v1/processing-date");
        if (apiResponse is not null && apiResponse.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(apiResponse);
        }
        return apiResponse?.Data ?? new();
    }

    /// <summary>GET {ApiPathPrefix}/previous-fiscal-year — returns the previous end-of-fiscal-year record for the account and year.</summary>
    public virtual async Task<EndOfFiscalYearDto?> GetPreviousEndOfFiscalYear(int accountId, int? year)
    {
        var apiResponse = await HttpClient.GetFromJsonAsync<ApiResponse<EndOfFiscalYearDto?>>($"{ApiPathPrefix}/previous-fiscal-year?accountId={accountId}&year={year}");
        if (apiResponse is not null && apiResponse.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(apiResponse);
        }
        return apiResponse?.Data;
    }

    /// <summary>POST /api/v1/end-of-day — triggers end-of-day process and returns the RunId or empty string on no content.</summary>
    public async Task<string> RollProcessingDateAsync()
    {
        var runId = string.Empty;
        using var res = await HttpClient.PostAsync("/api/v1/end-of-day", null);
        if (res.StatusCode != System.Net.HttpStatusCode.NoContent)
        {
            var apiResponse = await res.Content.ReadFromJsonAsync<ApiResponse<string>>();
            if (apiResponse is not null && apiResponse.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(apiResponse);
            }
            runId = apiResponse?.Data ?? string.Empty;
        }
        return runId;
    }

    /// <summary>GET /api/v1/end-of-day/{runId}/status — returns the state of the given run, or null on 404 or API error.</summary>
    public async Task<EndOfDayStateDto?> GetEodProcessStatus(string runId)
    {
        var httpRes = await HttpClient.GetAsync($"/api/v1/end-of-day/{runId}/status");
        if (httpRes.StatusCode == System.Net.HttpStatusCode.NotFound)
        {
            return null;
        }

        var apiResponse = await httpRes.Content.ReadFromJsonAsync<ApiResponse<EndOfDayStateDto>>();
        if (apiResponse is not null && apiResponse.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(apiResponse);
            return null;
        }
        return apiResponse?.Data;
    }

    /// <summary>GET /api/v1/end-of-day/last/status — returns the most-recent EOD state, or null on 404 or API error.</summary>
    public async Task<EndOfDayStateDto?> GetLastEodProcessStatus()
    {
        var httpRes = await HttpClient.GetAsync("/api/v1/end-of-day/last/status");
        if (httpRes.StatusCode == System.Net.HttpStatusCode.NotFound)
        {
            return null;
        }

        var apiResponse = await httpRes.Content.ReadFromJsonAsync<ApiResponse<EndOfDayStateDto>>();
        if (apiResponse is not null && apiResponse.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(apiResponse);
            return null;
        }
        return apiResponse?.Data;
    }

    /// <summary>POST /api/v1/end-of-day/retry/last — retries the last EOD run; returns the RunId or empty string on no content.</summary>
    public async Task<string> RetryLast()
    {
        var runId = string.Empty;
        using var res = await HttpClient.PostAsync("/api/v1/end-of-day/retry/last", null);
        if (res.StatusCode != System.Net.HttpStatusCode.NoContent)
        {
            var apiResponse = await res.Content.ReadFromJsonAsync<ApiResponse<string>>();
            if (apiResponse is not null && apiResponse.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(apiResponse);
            }
            runId = apiResponse?.Data ?? string.Empty;
        }
        return runId;
    }

    /// <summary>POST /api/v1/start-day — triggers the start-of-day process; reports a non-1 Code to the error handler.</summary>
    public async Task StartDayAsync()
    {
        using var res = await HttpClient.PostAsync("/api/v1/start-day", null);
        if (res.StatusCode != System.Net.HttpStatusCode.NoContent)
        {
            var apiResponse = await res.Content.ReadFromJsonAsync<ApiResponse>();
            if (apiResponse is not null && apiResponse.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(apiResponse);
            }
        }
    }
}
