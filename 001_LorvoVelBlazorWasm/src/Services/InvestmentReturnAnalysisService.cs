/*
 * Saves investment and land values and reads a farm's annual investment updates from the invests
 * API. Both update methods follow one pattern. On a non-success status they try to read an error
 * envelope for the error handler, show a generic message if the body can't be parsed, and return
 * false. The read method passes non-success envelope codes to the error handler.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Api;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Api;
using LorvoVel.Shared.Dtos.InvestDto;
using LorvoVel.Shared.Dtos.LandDtos;

namespace LorvoVel.BlazorWasm.Services;

public class InvestmentReturnAnalysisService : ApiService
{
    private const string BaseUrl = "/api/v1/invests";

    public InvestmentReturnAnalysisService(HttpClient httpClient, IErrorHandlerAccessor errorHandlerAccessor)
        : base(httpClient, errorHandlerAccessor)
    {
    }

    public async Task<bool> UpdateInvestmentValue(InvestInDto dto)
    {
        var response = await HttpClient.PostAsJsonAsync(BaseUrl, dto);
        if (!response.IsSuccessStatusCode)
        {
            // The catch covers error bodies that fail to deserialize as a JSON envelope, so the
            // user still sees a message and the method still returns false.
            try
            {
                var error = await response.Content.ReadFromJsonAsync<ApiResponse<object>>();
                ErrorHandler?.ProcessApiError(error);
            }
            catch
            {
                ErrorHandler?.ShowErrorMessage("Internal Server Error Occurred");
            }

            return false;
        }

        return true;
    }

    public async Task<bool> UpdateLandValue(LandInDto dto)
    {
        var response = await HttpClient.PostAsJsonAsync("/api/v1/invests/update-land-value", dto);
        if (!response.IsSuccessStatusCode)
        {
            try
            {
                var error = await response.Content.ReadFromJsonAsync<ApiResponse<object>>();
                ErrorHandler?.ProcessApiError(error);
            }
            catch
            {
                ErrorHandler?.ShowErrorMessage("Internal Server Error Occurred");
            }

            return false;
        }

        return true;
    }

    public async Task<InvestOutDto> GetAnnualUpdatesForInvestmentValue(int farmId)
    {
        var response = await HttpClient.GetAsync($"{BaseUrl}/{farmId}");
        var apiResult = await response.Content.ReadFromJsonAsync<ApiResponse<InvestOutDto>>();
        // The handler runs only when an envelope was parsed and its code is not Success. The
        // envelope's Data is returned in either case.
        if (apiResult != null && apiResult.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(apiResult);
        }

        // A null Data becomes an empty InvestOutDto, so callers get an object rather than null.
        return apiResult.Data ?? new InvestOutDto();
    }
}
