/*
 * Posts a search request to one of two admin audit-log endpoints, reads the JSON reply as an API
 * response envelope, sends any non-success code to the shared error handler and returns the
 * envelope's data, or null when no envelope was read.
 */
using LorvoVel.BlazorWasm.Api;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Api;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.Admin;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components;
using LorvoVel.Shared.Queries;

namespace LorvoVel.BlazorWasm.Services
{
    public class AdminService : ApiService
    {
        public AdminService(HttpClient httpClient, IErrorHandlerAccessor errorHandlerAccessor) : base(httpClient, errorHandlerAccessor)
        { }

        public virtual async Task<ListResultDto<AuditLogDto>?> SearchAsync(SearchRequest request)
        {
            var response = await (await HttpClient.PostAsJsonAsync($"/api/v1/admin/audit-logs/search", request)).Content.ReadFromJsonAsync<ApiResponse<ListResultDto<AuditLogDto>>>();

            // A null envelope skips the error handler. A non-success code is reported, but its
            // Data is still returned to the caller.
            if (response != null && response.Code != ApiResponseCode.Success)
                ErrorHandler?.ProcessApiError(response);

            return response?.Data;
        }

        /// <summary>
        /// Same flow as SearchAsync, against the OFAC audit-log endpoint and its DTO type.
        /// </summary>
        public virtual async Task<ListResultDto<OfacAuditLogDto>?> SearchOfacAsync(SearchRequest request)
        {
            var response = await (await HttpClient.PostAsJsonAsync($"/api/v1/admin/ofac-audit-logs/search", request)).Content.ReadFromJsonAsync<ApiResponse<ListResultDto<OfacAuditLogDto>>>();

            if (response != null && response.Code != ApiResponseCode.Success)
                ErrorHandler?.ProcessApiError(response);

            return response?.Data;
        }
    }
}
