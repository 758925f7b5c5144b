/*
 * Client-side calls for commitment records under the "commitment" endpoint. They cover lookups by
 * farm, security, department, officer or account, the farms tied to an account and security, and a
 * batch create. Each method sends one request and unwraps the ApiResponse envelope. It hands any
 * non-success code to the inherited ErrorHandler when one is present, and returns Data either way.
 */
using LorvoVel.BlazorWasm.Api;
using LorvoVel.Shared.Api;
using System.Net.Http;
using System.Net.Http.Json;
using LorvoVel.Shared.Dtos.CommitmentDtos;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos.FarmDtos;

namespace LorvoVel.BlazorWasm.Services
{
    public class CommitmentService : EntityFeatureService<CommitmentOutDto, CommitmentCreateDto, CommitmentUpdateDto>
    {
        public CommitmentService(HttpClient httpClient, IErrorHandlerAccessor errorHandlerAccessor) : base(httpClient, "commitment", errorHandlerAccessor)
        {
        }

        public async Task<IList<FarmWithYieldDto>> GetCommitmentFarms(int accountId, int securityId)
        {
            // Both ids are required and go in the query string, e.g. account 3 and security 9 give
            // .../commitment/farms?accountId=3&securityId=9.
            string baseUri = $"{ApiPathPrefix}/{EntityEndpoint}/farms?accountId={accountId}&securityId={securityId}";

            var response = await HttpClient.GetAsync(baseUri);
            var apiRepsonse = await response.Content.ReadFromJsonAsync<ApiResponse<IList<FarmWithYieldDto>>>();

            if (apiRepsonse.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(apiRepsonse);
            }

            return apiRepsonse.Data;
        }

        public async Task<IList<CommitmentOutDto>> GetCommitments(int farmId, int securityId)
        {
            // The overloads differ only in their query string; this one filters by farm and
            // security together, e.g. ?farmId=12&securityId=4.
            string baseUri = $"{ApiPathPrefix}/{EntityEndpoint}?farmId={farmId}&securityId={securityId}";

            var response = await HttpClient.GetAsync(baseUri);
            var apiRepsonse = await response.Content.ReadFromJsonAsync<ApiResponse<IList<CommitmentOutDto>>>();
            if (apiRepsonse.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(apiRepsonse);
            }

            return apiRepsonse.Data;
        }

        public async Task<IList<CommitmentOutDto>> GetCommitments(int farmId)
        {
            // Filters by farm alone, so commitments for every security on that farm are requested.
            string baseUri = $"{ApiPathPrefix}/{EntityEndpoint}?farmId={farmId}";

            var response = await HttpClient.GetAsync(baseUri);
            var apiRepsonse = await response.Content.ReadFromJsonAsync<ApiResponse<IList<CommitmentOutDto>>>();
            if (apiRepsonse.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(apiRepsonse);
            }

            return apiRepsonse.Data;
        }

        public async Task<IList<CommitmentOutDto>> GetCommitments(int? departmentId, int? securityId, int? officerId, int? accountId)
        {
            // Null filters stay in the dictionary; how they appear in the URL is left to the
            // inherited CreateQueryString, called here with true.
            var parameters = new Dictionary<string, object?>()
            {
                ["departmentId"] = departmentId,
                ["securityId"] = securityId,
                ["officerId"] = officerId,
                ["accountId"] = accountId
            };

            string baseUri = $"{ApiPathPrefix}/{EntityEndpoint}?{CreateQueryString(parameters, true)}";

            var response = await HttpClient.GetAsync(baseUri);
            var apiRepsonse = await response.Content.ReadFromJsonAsync<ApiResponse<IList<CommitmentOutDto>>>();
            if (apiRepsonse.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(apiRepsonse);
            }

            return apiRepsonse.Data;
        }

        public async Task<IList<CommitmentOutDto>> CreateBatchAsync(IList<CommitmentCreateDto> entity)
        {
            // The whole list is posted in one request to the bare endpoint path, and the server's
            // list of commitments comes back as the result.
            var httpResponse = await HttpClient.PostAsJsonAsync("/api/v1/" + EntityEndpoint, entity);
            var apiResponse = await httpResponse.Content.ReadFromJsonAsync<ApiResponse<IList<CommitmentOutDto>>>();
            // Both the HTTP status and the envelope code are checked, so either failure reaches
            // the error handler.
            if (!httpResponse.IsSuccessStatusCode || apiResponse.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(apiResponse);
            }
            return apiResponse.Data;
        }

    }
}
