/*
 * Client-side wrapper for the check endpoints of the web API. Each method builds a relative URL
 * under the entity endpoint "check" and sends one HTTP call through the shared HttpClient. It then
 * unwraps the ApiResponse envelope that comes back. A non-success code in the envelope goes to the
 * inherited ErrorHandler, when one is present, and the Data payload is still returned to the
 * caller rather than an exception being thrown. The methods are independent of one another and
 * keep no state of their own between calls.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Api;
using LorvoVel.Shared.Api;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.CheckDtos;
using LorvoVel.Shared.Dtos.GrainSaleDtos;
using LorvoVel.Shared.Queries;   

namespace LorvoVel.BlazorWasm.Services
{
    /// <summary>
    /// The three type arguments fix the out, create and update DTO types the base service works
    /// with for checks.
    /// </summary>
    public class CheckService : EntityFeatureService<CheckOutDto, CheckCreateDto, CheckUpdateDto>
    {
        /// <summary>
        /// Passing "check" as the entity endpoint makes every EntityEndpoint path below resolve to
        /// a .../check/... route.
        /// </summary>
        public CheckService(HttpClient httpClient, IErrorHandlerAccessor errorHandlerAccessor) : base(httpClient, "check", errorHandlerAccessor)
        {
        }

        public async Task<IList<CheckOutDto>> GetChecksToPrint(int? departmentId)
        {
            // With a department, its id is appended as a query string: departmentId 7 gives
            // .../check/getChecksToPrint?departmentId=7. Without one, no filter parameter is sent
            // at all.
            string baseUri = departmentId.HasValue
                ? $"{ApiPathPrefix}/{EntityEndpoint}/getChecksToPrint?departmentId={departmentId}"
                : $"/api/v1/{EntityEndpoint}/getChecksToPrint";

            var response = await HttpClient.GetAsync(baseUri);
            var apiResponse = await response.Content.ReadFromJsonAsync<ApiResponse<IList<CheckOutDto>>>();

            // The HTTP status is not examined here; only the envelope's Code decides whether the
            // error handler runs.
            if (apiResponse.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(apiResponse);
            }

            return apiResponse.Data;
        }

        public async Task<PrintChecksOutDto> PrintChecks(int? departmentId)
        {
            string baseUri = departmentId.HasValue
                ? $"{ApiPathPrefix}/{EntityEndpoint}/printChecks?departmentId={departmentId}"
                : $"/api/v1/{EntityEndpoint}/printChecks";

            // The body is an empty string serialized as JSON; the only input is the department id
            // in the query string.
            var response = await HttpClient.PostAsJsonAsync(baseUri, "");
            // A 204 reply carries no body to parse, so an empty result object is returned instead
            // of reading the content.
            if(response.StatusCode == HttpStatusCode.NoContent)
            {
                return new PrintChecksOutDto();
            }
            var apiResponse = await response.Content.ReadFromJsonAsync<ApiResponse<PrintChecksOutDto>>();

            // Both the HTTP status and the envelope code are tested, so a failed status is
            // reported even if its body decodes with a success code.
            if (!response.IsSuccessStatusCode || apiResponse.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(apiResponse);
            }

            return apiResponse.Data;
        }

        public async Task<ListResultDto<CheckRegisterBaseDto>?> SearchChecks(SearchRequest request)
        {
            var searchApiPath= $"/api/v1/{EntityEndpoint}/checks/search";

            var response = await HttpClient.PostAsJsonAsync(searchApiPath, request);

            var apiResponse = await response.Content.ReadFromJsonAsync<ApiResponse<ListResultDto<CheckRegisterBaseDto>>>();
            // A body that deserializes to null skips error handling, and the method then returns
            // null.
            if (apiResponse != null && apiResponse.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(apiResponse);
            }

            return apiResponse?.Data;
        }

        public async Task<int> AddManualCheck(CheckCreateDto request)
        {
            var searchApiPath = $"/api/v1/{EntityEndpoint}/addCheck";

            var response = await HttpClient.PostAsJsonAsync(searchApiPath, request);

            var apiResponse = await response.Content.ReadFromJsonAsync<ApiResponse<int>>();
            if (apiResponse != null && apiResponse.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(apiResponse);
            }

            // Data is returned even after an error was reported, so callers receive whatever value
            // the envelope holds.
            return apiResponse!.Data;
        }

        public async Task<bool> SetStatusCheck(int[] checksNumbers, int checkStatusId)
        {
            // The target status id goes in the path and the check numbers go in the JSON body as
            // an array, e.g. [1001, 1002] posted to .../setCheckStatus/3.
            string apiPath = $"{ApiPathPrefix}/{EntityEndpoint}/setCheckStatus/{checkStatusId}";

            var response = await HttpClient.PostAsJsonAsync(apiPath, checksNumbers);

            // The body is read only on failure; a success returns true without parsing any
            // response.
            if (!response.IsSuccessStatusCode)
            {
                var apiResponse = await response.Content.ReadFromJsonAsync<ApiResponse>();
                ErrorHandler?.ProcessApiError(apiResponse);
                return false;
            }

            return true;
        }


        public async Task<CheckRegisterBaseDto?> ClearAsync(int checkNumber, DateTime? dateCleared)
        {
            // The clear date is the whole request body, so a null date is sent as JSON null and
            // the check number travels in the path.
            var httpResponse = await HttpClient.PutAsJsonAsync($"{ApiPathPrefix}/{EntityEndpoint}/{checkNumber}/clearCheck", dateCleared);
            var apiResponse = await httpResponse.Content.ReadFromJsonAsync<ApiResponse<CheckRegisterBaseDto>>();
            if(apiResponse != null && apiResponse.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(apiResponse);
            }

            return apiResponse?.Data;
        }

        public async Task<CheckRegisterBaseDto?> StopPayAsync(CheckRegisterBaseDto dto)
        {
            // The whole check DTO is sent, and the server's updated copy comes back in Data.
            var httpResponse = await HttpClient.PutAsJsonAsync($"/api/v1/{EntityEndpoint}/stopPayCheck", dto);
            var apiResponse = await httpResponse.Content.ReadFromJsonAsync<ApiResponse<CheckRegisterBaseDto>>();
            if (apiResponse != null && apiResponse.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(apiResponse);
            }

            return apiResponse?.Data;
        }

        public async Task<CheckRegisterBaseDto?> RemoveClearedStatusAndDateAsync(CheckRegisterBaseDto dto)
        {
            var httpResponse = await HttpClient.PutAsJsonAsync($"/api/v1/{EntityEndpoint}/removeClearedStatusAndDate", dto);
            var apiResponse = await httpResponse.Content.ReadFromJsonAsync<ApiResponse<CheckRegisterBaseDto>>();
            if (apiResponse != null && apiResponse.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(apiResponse);
            }

            return apiResponse?.Data;
        }

        public async Task<PrintChecksOutDto> ReprintAsync(int checkNumber)
        {
            // The check number alone is serialized as the PUT body, and the result has the same
            // shape as PrintChecks.
            var httpResponse = await HttpClient.PutAsJsonAsync($"/api/v1/{EntityEndpoint}/reprintCheck", checkNumber);
            var apiResponse = await httpResponse.Content.ReadFromJsonAsync<ApiResponse<PrintChecksOutDto>>();

            if (apiResponse != null && apiResponse.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(apiResponse);
            }

            return apiResponse!.Data;
        }

        public async Task<SummaryModelDto?> GetCheckSummaryAsync(SearchRequest request)
        {
            var httpResponse = await HttpClient.PostAsJsonAsync($"/api/v1/{EntityEndpoint}/summary", request);
            var apiResponse = await httpResponse.Content.ReadFromJsonAsync<ApiResponse<SummaryModelDto>>();
            if (apiResponse != null && apiResponse.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(apiResponse);
            }

            return apiResponse?.Data;
        }

        public async Task<CheckRegisterBaseDto?> UpdateOutstandingStatusAsync()
        {
            // The request carries no parameters or body.
            var response = await HttpClient.GetAsync($"/api/v1/{EntityEndpoint}/updateOutstandingStatus");
            var apiResponse = await response.Content.ReadFromJsonAsync<ApiResponse<CheckRegisterBaseDto>>();
            if (apiResponse != null && apiResponse.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(apiResponse);
            }

            return apiResponse?.Data;
        }
    }
}
