/*
 * Handles a department's daily balancing record against the departments endpoint: reading today's
 * record and its check status, saving, submitting and reopening. Saving takes two steps.
 * DetermineHttpMethod picks POST for a new record (Id 0) or PUT for an existing one, and
 * CreateSaveRequest then builds the matching URL and JSON body. HandleErrorAsync reports any
 * failed status. SubmitBalancing always saves first and sends the submit call only when that save
 * succeeded.
 */
using LorvoVel.BlazorWasm.Api;
using LorvoVel.Shared.Api;
using LorvoVel.Shared.Dtos.DepartmentBalancing;
using LorvoVel.Shared.Dtos.Org;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Shared;

namespace LorvoVel.BlazorWasm.Services
{
    public class DepartmentBalancingService : EntityFeatureService<DepartmentBalancingOutDto, DepartmentBalancingCreateDto, DepartmentBalancingUpdateDto>
    {
        public DepartmentBalancingService(HttpClient httpClient, IErrorHandlerAccessor errorHandlerAccessor) : base(httpClient, "departments", errorHandlerAccessor)
        {
        }

        public async Task<DepartmentBalancingDto> GetTodayBalancing(int departmentId)
        {
            using var response = await HttpClient.GetAsync($"{ApiPathPrefix}/{EntityEndpoint}/{departmentId}/today-balancing");
            var apiRepsonse = await response.Content.ReadFromJsonAsync<ApiResponse<DepartmentBalancingDto>>();

            // A failed lookup still returns Data; DetermineHttpMethod treats a null result as a
            // reason not to save.
            if (apiRepsonse.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(apiRepsonse);
            }

            return apiRepsonse.Data;
        }

        public async Task<bool> SaveBalancing(int departmentId, DepartmentBalancingDto request)
        {
            // A null method means the save must not be sent, so the method returns false without
            // making any request.
            HttpMethod? httpMethod = await DetermineHttpMethod(departmentId, request);

            if (httpMethod != null)
            {
                using var requestMessage = CreateSaveRequest(departmentId, request, httpMethod);
                using var response = await HttpClient.SendAsync(requestMessage);
                await HandleErrorAsync(response);
                // True only for a success HTTP status; any error has already been passed to the
                // handler.
                return response.IsSuccessStatusCode;
            }

            return false;
        }

        public async Task SubmitBalancing(int departmentId, DepartmentBalancingDto request)
        {
            // Submit relies on the record being stored first, so a failed or cancelled save stops
            // here without a submit call.
            if (!await SaveBalancing(departmentId, request))
            {
                return;
            }
            var apiPath = $"{ApiPathPrefix}/{EntityEndpoint}/{departmentId}/balancing/submit";
            // The submit POST carries no body; the department id in the path identifies the
            // record.
            using var response = await HttpClient.PostAsync(apiPath, null);

            await HandleErrorAsync(response);
        }

        public async Task ReOpen(int departmentBalancingId)
        {
            // This path sits under balancing/ rather than the department endpoint and takes the
            // balancing record's own id.
            var apiPath = $"{ApiPathPrefix}/balancing/{departmentBalancingId}/re-open";
            using var response = await HttpClient.PostAsync(apiPath, null);
            await HandleErrorAsync(response);
        }

        public async Task<DepartmentChecksStatusDto> GetChecksStatus(int departmentId)
        {
            using var response = await HttpClient.GetAsync($"{ApiPathPrefix}/{EntityEndpoint}/{departmentId}/checks-status");
            var apiRepsonse = await response.Content.ReadFromJsonAsync<ApiResponse<DepartmentChecksStatusDto>>();

            if (apiRepsonse.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(apiRepsonse);
            }

            return apiRepsonse.Data;
        }

        public virtual async Task<IEnumerable<DepartmentBalancingStatusDto>> GetBalancingStatusesAsync()
        {
            var apiPath = $"/api/v1/{EntityEndpoint}/balancing-status";
            // GetFromJsonAsync throws on a non-success HTTP status, so only envelope codes from
            // successful responses reach the check below.
            var response = await HttpClient.GetFromJsonAsync<ApiResponse<IEnumerable<DepartmentBalancingStatusDto>>>(apiPath);
            if (response != null && response.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(response);
            }

            // A null response or null Data yields an empty sequence, so callers can enumerate the
            // result without a null check.
            return response?.Data ?? Enumerable.Empty<DepartmentBalancingStatusDto>();
        }

        private async Task<HttpMethod?> DetermineHttpMethod(int departmentId, DepartmentBalancingDto request)
        {
            // Id 0 marks a record not yet stored. Before creating it, today's record is fetched
            // again to see whether one has been created since this copy was loaded.
            if (request.Id == 0)
            {
                var httpMethod = HttpMethod.Post;
                var todayBalancing = await GetTodayBalancing(departmentId);

                if (todayBalancing == null)
                {
                    return null;
                }

                // A non-zero id on the server's copy means the local data is stale, so the save is
                // cancelled and the user is told to refresh.
                if (todayBalancing.Id != 0)
                {
                    httpMethod = null;
                    ErrorHandler?.ShowErrorMessage("The data has been modified. Please refresh and re-enter your changes.");
                }

                return httpMethod;
            }
            else
            {
                return HttpMethod.Put;
            }
        }

        private HttpRequestMessage CreateSaveRequest(int departmentId, DepartmentBalancingDto request, HttpMethod httpMethod)
        {
            // New records POST to departments/{departmentId}/balancing, e.g.
            // departments/5/balancing. Updates PUT to balancing/{request.Id}, outside the
            // department endpoint.
            var apiPath = httpMethod == HttpMethod.Post ? $"{ApiPathPrefix}/{EntityEndpoint}/{departmentId}/balancing" : $"{ApiPathPrefix}/balancing/{request.Id}";
            // The body is serialized by hand into StringContent because the request goes out
            // through SendAsync with a chosen method, not a JSON helper.
            string bodyRequest = JsonSerializer.Serialize(request);
            var requestMessage = new HttpRequestMessage(httpMethod, apiPath) { Content = new StringContent(bodyRequest, Encoding.UTF8, "application/json") };
            return requestMessage;
        }

        private async Task HandleErrorAsync(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                // Only failed responses are parsed, read as a plain ApiResponse with no typed
                // Data.
                var errorResponse = await response.Content.ReadFromJsonAsync<ApiResponse>();
                ErrorHandler?.ProcessApiError(errorResponse);
            }
        }
    }
}
