/*
 * Queries an entity's autocomplete endpoint with HTTP GET, building the query string from
 * whichever optional filters are supplied, and passes any non-success API response to the error
 * handler before returning its data.
 */
using LorvoVel.Shared.Api;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AutocompleteDtos;
using System.Net.Http.Json;
using System.Text.Json;
using System.Net.Http;
using System.Web;
using LorvoVel.BlazorWasm.Shared;

namespace LorvoVel.BlazorWasm.Api
{
    public class AutocompleteService : ApiService
    {
        public AutocompleteService(HttpClient httpClient, IErrorHandlerAccessor errorHandlerAccessor) : base(httpClient, errorHandlerAccessor)
        {
        }

        /// <summary>
        /// A failure reported by the API is handed to the error handler, not thrown, and Data is
        /// returned either way. Each filter left null is left out of the URL.
        /// </summary>
        public async Task<ListResultDto<AutocompleteItemDto>> Search(
            string entityEndpoint,
            string input,
            int? id = null,
            int? securityId = null,
            int? officerId = null,
            int? farmId = null,
            int? editingFarmOperatorId = null,
            int? accountId = null,
            int? editingOwnerId = null,
            int? editingInterestedPartyId = null,
            bool? projected = null,
            int? departmentId = null,
            bool? ignoreStatus = null,
            int? accountTypeId = null,
            bool? inventory = null,
            bool? income = null,
            int? securityType = null,
            bool? withValidOwners = null,
            bool? isActive = null,
            bool? onlyOpenFarms = null,
            GlAccountFilters? glAccountFilter = null,
            bool? withTaxableAcreage = null)
        {
            // Only the search text is URL-encoded; the other values are numbers, booleans or an
            // enum, appended as they format. For example, entity "farms" and input "a b" give
            // "/api/v1/farms/autocomplete?input=a+b".
            var url = $"{ApiPathPrefix}/{entityEndpoint}/autocomplete?input={HttpUtility.UrlEncode(input)}";
            if (id != null) url = $"{url}&id={id}";
            if (securityId != null) url = $"{url}&securityId={securityId}";
            // officerId, farmId, editingFarmOperatorId, accountId and editingOwnerId are also
            // dropped when zero, so 0 means no filter for them; the other ids, including id and
            // securityId, are sent even when zero.
            if (officerId != null && officerId != 0) url = $"{url}&officerId={officerId}";
            if (farmId != null && farmId != 0) url = $"{url}&farmId={farmId}";
            if (editingFarmOperatorId != null && editingFarmOperatorId != 0) url = $"{url}&editingFarmOperatorId={editingFarmOperatorId}";
            if (accountId != null && accountId!=0) url = $"{url}&accountId={accountId}";
            if (editingOwnerId != null && editingOwnerId != 0) url = $"{url}&editingOwnerId={editingOwnerId}";
            if (editingInterestedPartyId != null) url = $"{url}&editingInterestedPartyId={editingInterestedPartyId.Value}";
            if (projected != null) url = $"{url}&projected={projected.Value}";
            if (departmentId != null) url = $"{url}&departmentId={departmentId.Value}";
            if (ignoreStatus != null) url = $"{url}&ignoreStatus={ignoreStatus.Value}";
            if (accountTypeId != null) url = $"{url}&accountTypeId={accountTypeId.Value}";
            if (inventory != null) url = $"{url}&inventory={inventory.Value}";
            if (income != null) url = $"{url}&income={income.Value}";
            if (securityType != null) url = $"{url}&securityType={securityType.Value}";
            if (withValidOwners!= null) url = $"{url}&withValidOwners={withValidOwners.Value}";
            if (isActive != null) url = $"{url}&isActive={isActive.Value}";
            if (onlyOpenFarms != null) url = $"{url}&onlyOpenFarms={onlyOpenFarms.Value}";
            // Interpolating the enum writes its member name, not its number.
            if (glAccountFilter != null) url = $"{url}&glAccountFilter={glAccountFilter.Value}";
            if (withTaxableAcreage != null) url = $"{url}&withTaxableAcreage={withTaxableAcreage.Value}";

            // The HTTP status is not checked; the body is parsed as an ApiResponse regardless, and
            // its Code decides whether the error handler runs.
            var response = await HttpClient.GetAsync(url);
            var apiResponse = await response.Content.ReadFromJsonAsync<ApiResponse<ListResultDto<AutocompleteItemDto>>>();

            // With no ErrorHandler set, the null-conditional call skips reporting.
            if (apiResponse.Code != ApiResponseCode.Success)
                ErrorHandler?.ProcessApiError(apiResponse);

            return apiResponse.Data;
        }
    }
}
