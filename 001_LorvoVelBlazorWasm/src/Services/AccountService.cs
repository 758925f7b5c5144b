/*
 * Client-side access to the account endpoints, built on a generic entity service base that
 * supplies HttpClient, ApiPathPrefix, EntityEndpoint and ErrorHandler. Each method builds a URL
 * from the prefix, the endpoint, an optional account id and an action segment, sends the request,
 * and reads an ApiResponse envelope. Failures are passed to the error handler when one is set, and
 * the method then returns a fallback such as null, false, an empty list, zero or an empty string.
 * CreateAsync treats 400 responses separately so that a duplicate short name shows a readable
 * message.
 */
namespace LorvoVel.BlazorWasm.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Json;
    using System.Threading.Tasks;
    using LorvoVel.BlazorWasm.Api;
    using LorvoVel.BlazorWasm.Shared;
    using LorvoVel.Shared.Api;
    using LorvoVel.Shared.Dtos;
    using LorvoVel.Shared.Dtos.AccountDtos;
    using LorvoVel.Shared.Dtos.AutocompleteDtos;
    using LorvoVel.Shared.Extensions;

    public class AccountService : EntityFeatureService<
        AccountOutDto,
        AccountCreateDto,
        AccountInDto>
    {
        public AccountService(HttpClient httpClient, IErrorHandlerAccessor errorHandlerAccessor) : base(httpClient, "account", errorHandlerAccessor) { }

        public override async Task<AccountOutDto> CreateAsync(AccountCreateDto entity)
        {
            var response = await HttpClient.PostAsJsonAsync($"{ApiPathPrefix}/{EntityEndpoint}", entity);

            // A 400 body is read as ApiResponse<string> rather than the account envelope, so this
            // branch must run before the generic read below.
            if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                var errorResponse = await response.Content.ReadFromJsonAsync<ApiResponse<string>>();
                // The result is true only when some message names the unique index on short name
                // and department. A null response or null Messages gives null, and comparing with
                // true turns that into false.
                bool shortNameValidationExists = errorResponse?.Messages?.Where(
                    x => x.Message != null && x.Message.Contains("IX_Accounts_ShortName_DepartmentId")).Any() == true;

                // For example, a message containing IX_Accounts_ShortName_DepartmentId becomes
                // "Short Name already exists.", and any other 400 uses the server's Data text.
                var bodyMsg = shortNameValidationExists
                    ? "Short Name already exists."
                    : errorResponse?.Data;

                ErrorHandler?.ShowErrorMessage(bodyMsg ?? "Bad Request");

                // Callers must treat null as a failed create that has already been reported.
                return null;
            }

            var content = await response.Content.ReadFromJsonAsync<ApiResponse<AccountOutDto>>();
            // A failing HTTP status and a non-Success envelope code are both reported, but Data is
            // still returned afterwards.
            if (!response.IsSuccessStatusCode || content.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(content);
            }

            return content.Data;
        }

        public async Task<bool> ValidateOwners(int accountId)
        {
            // An empty object is sent as the body, and the outcome depends only on the HTTP
            // status.
            var response = await HttpClient.PutAsJsonAsync($"{ApiPathPrefix}/{EntityEndpoint}/{accountId}/validate-owners", new object());
            if (!response.IsSuccessStatusCode)
            {
                // The body is read only on failure, so it can be passed to the error handler.
                var content = await response.Content.ReadFromJsonAsync<ApiResponse<object>>();
                ErrorHandler?.ProcessApiError(content);
                return false;
            }

            return true;
        }
        public async Task<bool> SetAccountCreateState(int accountId, AccountCreateState accountCreateState)
        {
            // The enum value itself is serialized as the request body.
            var response = await HttpClient.PutAsJsonAsync($"{ApiPathPrefix}/{EntityEndpoint}/{accountId}/accountCreateState", accountCreateState);
            if (!response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadFromJsonAsync<ApiResponse<object>>();
                ErrorHandler?.ProcessApiError(content);
                return false;
            }

            return true;
        }
        public async Task<List<AccountOutDto>> GetAccountsByCreateState(AccountCreateState accountCreateState)
        {
            // This query uses POST and carries the state in the body instead of the URL.
            var response = await HttpClient.PostAsJsonAsync($"{ApiPathPrefix}/{EntityEndpoint}/getAccountsByCreateState", accountCreateState);
            if (!response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadFromJsonAsync<ApiResponse<ListResultDto<AccountOutDto>>>();
                ErrorHandler?.ProcessApiError(content);
            }

            var data = (await response.Content.ReadFromJsonAsync<ApiResponse<ListResultDto<AccountOutDto>>>())?.Data;
            // A missing envelope or null Data yields a new empty list rather than null.
            return data?.Items.ToList() ?? new List<AccountOutDto>();
        }

        public async Task<List<AutocompleteItemDto>> GetAccountOwnersInterestedParties(int accountId)
        {
            var response = await HttpClient.GetAsync($"{ApiPathPrefix}/{EntityEndpoint}/{accountId}/getAccountInterestedPartiesOwners");
            var content = await response.Content.ReadFromJsonAsync<ApiResponse<List<AutocompleteItemDto>>>();
            // Only the envelope code is checked here, not the HTTP status. A response that is not
            // an envelope gives null content and skips the handler.
            if (content != null && content.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(content);
            }

            return content?.Data?.ToList() ?? new List<AutocompleteItemDto>();
        }

        /// <summary>
        /// Retrieves the combined balance of balance sheet cash accounts  associated with the specified account
        /// </summary>
        public virtual async Task<decimal> GetAccountCashBalance(int accountId)
        {
            var response = await HttpClient.GetAsync($"{ApiPathPrefix}/{EntityEndpoint}/{accountId}/cash-balance");
            var content = await response.Content.ReadFromJsonAsync<ApiResponse<decimal>>();

            if (content != null && content.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(content);
            }

            // A failed or empty response returns zero, which callers cannot tell apart from a real
            // zero balance.
            return content?.Data ?? decimal.Zero;
        }

        /// <summary>
        /// retrieves account name for on the entity display name
        /// </summary>
        public async Task<string> GetNameAsync(int accountId)
        {
            var response = await HttpClient.GetAsync($"{ApiPathPrefix}/{EntityEndpoint}/{accountId}/name");
            var content = await response.Content.ReadFromJsonAsync<ApiResponse<string>>();
            if (content != null && content.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(content);
            }

            // An empty string stands in for a missing name, so display code need not check for
            // null.
            return content?.Data ?? "";
        }

        /// <summary>
        /// Retrieves accounts associated with active user
        /// </summary>
        public virtual async Task<List<AccountOutDto>> GetUserAssociatedAccounts()
        {
            var response = await HttpClient.GetAsync($"{ApiPathPrefix}/{EntityEndpoint}/userAccounts");
            var content = await response.Content.ReadFromJsonAsync<ApiResponse<ListResultDto<AccountOutDto>>>();
            if (content != null && content.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(content);
            }

            // This has the same fallback as the other list reads: a new empty list when no data
            // arrives.
            return content?.Data?.Items.ToList() ?? new List<AccountOutDto>();
        }
    }
}
