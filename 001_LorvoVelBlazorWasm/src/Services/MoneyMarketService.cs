/*
 * Queries the money market API for a security's first and last available dates and for interest
 * over a chosen period. The date endpoints return a DateTime inside an envelope, and the code
 * keeps only its date part. The interest query writes dates and decimals with the invariant
 * culture, so the URL has the same form in any browser culture.
 */
using System;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Api;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Api;
using LorvoVel.Shared.Dtos.MoneyMarketDtos;

namespace LorvoVel.BlazorWasm.Services;

public class MoneyMarketService : ApiService
{
    private const string BaseUrl = "/api/v1/moneymarket";

    public MoneyMarketService(HttpClient httpClient, IErrorHandlerAccessor errorHandlerAccessor)
        : base(httpClient, errorHandlerAccessor)
    {
    }

    public async Task<DateOnly> GetDateFromAsync(int securityId)
    {
        var uri = $"{BaseUrl}/datefrom?securityId={securityId}";
        var response = await HttpClient.GetAsync(uri);
        var apiResult = await response.Content.ReadFromJsonAsync<ApiResponse<DateTime>>();

        if (apiResult != null && apiResult.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(apiResult);
        }

        // DateOnly.FromDateTime drops the time of day and keeps only year, month and day.
        return DateOnly.FromDateTime(apiResult.Data);
    }

    public async Task<DateOnly> GetDateToAsync(int securityId)
    {
        var uri = $"{BaseUrl}/dateto?securityId={securityId}";
        var response = await HttpClient.GetAsync(uri);
        var apiResult = await response.Content.ReadFromJsonAsync<ApiResponse<DateTime>>();

        if (apiResult != null && apiResult.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(apiResult);
        }

        return DateOnly.FromDateTime(apiResult.Data);
    }

    public async Task<MoneyMarketInterestDto> GetMoneyMarketInterestAsync(int securityId, DateOnly dateFrom,
        DateOnly dateTo, decimal? actualInterest)
    {
        // The fixed yyyy-MM-dd pattern keeps the query text independent of the current culture's
        // date format.
        var uri = $"{BaseUrl}/interest?securityId={securityId}" +
                  $"&dateFrom={Uri.EscapeDataString(dateFrom.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture))}" +
                  $"&dateTo={Uri.EscapeDataString(dateTo.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture))}";
        // actualInterest is optional, and when it is null the parameter is left out of the URL
        // entirely. A value such as 1234.5 is written with a dot, because the invariant culture is
        // used.
        if (actualInterest != null)
        {
            uri += $"&actualInterest={Uri.EscapeDataString(actualInterest.Value.ToString(CultureInfo.InvariantCulture))}";
        }

        var response = await HttpClient.GetAsync(uri);
        var apiResult = await response.Content.ReadFromJsonAsync<ApiResponse<MoneyMarketInterestDto>>();

        // Non-success codes go to the error handler, and Data is returned either way.
        if (apiResult != null && apiResult.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(apiResult);
        }

        // The null-conditional access returns null when no envelope could be read.
        return apiResult?.Data;
    }
}
