/*
 * Wraps the OFAC account-info HTTP API for the Blazor client. Each method builds a request from
 * ids or an override map and sends it under the shared endpoint root. Failures are reported
 * through the inherited error handler. Validate, override and check calls judge failure by HTTP
 * status and read an ApiResponse body only then. Load calls always read the body and judge by its
 * Code, returning an empty list rather than null when nothing usable comes back.
 */
using LorvoVel.BlazorWasm.Api;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Domain;
using LorvoVel.Shared.Api;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.OFACAccountIInfoDtos;
using System.Net.Http.Json;

namespace LorvoVel.BlazorWasm.Services;

public class OFACService : ApiService

{
    /// <summary>
    /// Root for every route below; account-scoped routes append /account/{id}, the others append
    /// named-party, checks or manual-checks.
    /// </summary>
    protected const string OfacEndpoint = "/api/v1/OFACAccountInfo";

    public OFACService(HttpClient httpClient, IErrorHandlerAccessor errorHandlerAccessor)
        : base(httpClient, errorHandlerAccessor)
    {
    }

    /// <summary>
    /// Sends each (namedPartyId, ownerId) pair as one ValidationItem; for example, account 7 with
    /// pairs (3, 10) and (4, 11) posts two items to .../account/7/owners/validate-ofac. Nothing is
    /// returned, so a failure reaches callers only through ErrorHandler.
    /// </summary>
    public async Task ValidateOwnersAsync(int accountId, (int namedPartyId, int ownerId)[] partyOwnerIds)
    {
        var validateRequest = new OFACValidateRequest(partyOwnerIds.Select(x => new ValidationItem { NamedPartyId = x.namedPartyId, OwnerId = x.ownerId }).ToList());

        var result = await HttpClient.PostAsJsonAsync($"{OfacEndpoint}/account/{accountId}/owners/validate-ofac", validateRequest);

        // The body is read only on a non-success status; a success body is ignored.
        if (!result.IsSuccessStatusCode)
        {
            var apiResponse = await result.Content.ReadFromJsonAsync<ApiResponse<object>>();
            // ErrorHandler is null-conditional, so with no handler set a failure has no further
            // effect here.
            ErrorHandler?.ProcessApiError(apiResponse);
        }
    }

    /// <summary>
    /// Same flow as ValidateOwnersAsync, but each item carries FarmOperatorId instead of OwnerId.
    /// </summary>
    public async Task VerifyFarmOperatorsAsync(int accountId, (int namedPartyId, int farmOperatorId)[] partyFarmOperatorIds)
    {
        var validateRequest = new OFACValidateRequest(partyFarmOperatorIds.Select(x => new ValidationItem { NamedPartyId = x.namedPartyId, FarmOperatorId = x.farmOperatorId }).ToList());

        var result = await HttpClient.PostAsJsonAsync($"{OfacEndpoint}/account/{accountId}/operators/validate-ofac", validateRequest);

        if (!result.IsSuccessStatusCode)
        {
            var apiResponse = await result.Content.ReadFromJsonAsync<ApiResponse<object>>();
            ErrorHandler?.ProcessApiError(apiResponse);
        }
    }

    /// <summary>
    /// Builds one item per id with only NamedPartyId set; an empty array yields an empty item list.
    /// </summary>
    public async Task VerifyNamedPartiesAsync(int accountId, int[] partyIds)
    {
        var validateRequest = new OFACValidateRequest(partyIds.Select(x => new ValidationItem { NamedPartyId = x }).ToList());
        var result = await HttpClient.PostAsJsonAsync($"{OfacEndpoint}/account/{accountId}/operators/validate-ofac", validateRequest);

        if (!result.IsSuccessStatusCode)
        {
            var apiResponse = await result.Content.ReadFromJsonAsync<ApiResponse<object>>();
            ErrorHandler?.ProcessApiError(apiResponse);
        }
    }

    /// <summary>
    /// The whole map goes in one PUT. Returns false after reporting a non-success status and true
    /// otherwise, without reading the success body.
    /// </summary>
    public async Task<bool> OverrideOwnersAsync(int accountId, Dictionary<int, string> overrides)
    {
        var overrideRequest = new OFACAccountInfoOverrideRequest(overrides);
        var result = await HttpClient.PutAsJsonAsync($"{OfacEndpoint}/account/{accountId}/owners/override", overrideRequest);

        if (!result.IsSuccessStatusCode)
        {
            var apiResponse = await result.Content.ReadFromJsonAsync<ApiResponse<object>>();
            ErrorHandler?.ProcessApiError(apiResponse);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Same flow as OverrideOwnersAsync on the account's operators route.
    /// </summary>
    public async Task<bool> OverrideFarmOperatorsAsync(int accountId, Dictionary<int, string> overrides)
    {
        var overrideRequest = new OFACAccountInfoOverrideRequest(overrides);
        var result = await HttpClient.PutAsJsonAsync($"{OfacEndpoint}/account/{accountId}/operators/override", overrideRequest);

        if (!result.IsSuccessStatusCode)
        {
            var apiResponse = await result.Content.ReadFromJsonAsync<ApiResponse<object>>();
            ErrorHandler?.ProcessApiError(apiResponse);
            return false;
        }

        return true;
    }

    /// <summary>
    /// The route has no account segment, so only the map is sent.
    /// </summary>
    public async Task<bool> OverrideNamedPartyAsync(Dictionary<int, string> overrides)
    {
        var overrideRequest = new OFACAccountInfoOverrideRequest(overrides);
        var result = await HttpClient.PutAsJsonAsync($"{OfacEndpoint}/named-party/override", overrideRequest);

        if (!result.IsSuccessStatusCode)
        {
            var apiResponse = await result.Content.ReadFromJsonAsync<ApiResponse<object>>();
            ErrorHandler?.ProcessApiError(apiResponse);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Wraps the single id in a one-element array, so the result is still a list and may be empty.
    /// </summary>
    public async Task<List<OFACAccountInfoOutDto>> LoadNamedPartyAsync(int id)
    {
        var ids = new int[] { id };
        return await LoadNamedPartiesAsync(ids);
    }

    /// <summary>
    /// The body is read regardless of HTTP status, and errors are judged by ApiResponse.Code. A
    /// null body skips error handling and, like null Data, yields an empty list.
    /// </summary>
    public async Task<List<OFACAccountInfoOutDto>> LoadNamedPartiesAsync(int[] ids)
    {
        var request = new OFACAccountInfoRequest(ids);
        var result = await HttpClient.PostAsJsonAsync($"{OfacEndpoint}/named-party/get", request);
        var apiResponse = await result.Content.ReadFromJsonAsync<ApiResponse<List<OFACAccountInfoOutDto>>>();
        if (apiResponse != null && apiResponse.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(apiResponse);
        }

        return apiResponse?.Data ?? new List<OFACAccountInfoOutDto>();
    }

    /// <summary>
    /// Same pattern as LoadNamedPartiesAsync on the account's owners route.
    /// </summary>
    public async Task<List<OFACAccountInfoOutDto>> LoadOwnersInfoAsync(int accountId, int[] ids)
    {
        var request = new OFACAccountInfoRequest(ids);
        var result = await HttpClient.PostAsJsonAsync($"{OfacEndpoint}/account/{accountId}/owners/get", request);
        var apiResponse = await result.Content.ReadFromJsonAsync<ApiResponse<List<OFACAccountInfoOutDto>>>();
        if (apiResponse != null && apiResponse.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(apiResponse);
        }

        return apiResponse?.Data ?? new List<OFACAccountInfoOutDto>();
    }

    public async Task<List<OFACAccountInfoOutDto>> LoadFarmOperatorsInfoAsync(int accountId, int[] ids)
    {
        var request = new OFACAccountInfoRequest(ids);
        var result = await HttpClient.PostAsJsonAsync($"{OfacEndpoint}/account/{accountId}/operators/get", request);
        var apiResponse = await result.Content.ReadFromJsonAsync<ApiResponse<List<OFACAccountInfoOutDto>>>();
        if (apiResponse != null && apiResponse.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(apiResponse);
        }

        return apiResponse?.Data ?? new List<OFACAccountInfoOutDto>();
    }

    /// <summary>
    /// Sends an empty id array with only DepartmentId set; a null department id is passed through
    /// in the body.
    /// </summary>
    public async Task<List<OFACAccountInfoOutDto>> LoadChecksInfoAsync(int? departmentId)
    {
        var request = new OFACAccountInfoRequest(Enumerable.Empty<int>().ToArray()) { DepartmentId = departmentId };
        var result = await HttpClient.PostAsJsonAsync($"{OfacEndpoint}/checks/get", request);
        var apiResponse = await result.Content.ReadFromJsonAsync<ApiResponse<List<OFACAccountInfoOutDto>>>();
        if (apiResponse != null && apiResponse.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(apiResponse);
        }

        return apiResponse?.Data ?? new List<OFACAccountInfoOutDto>();
    }

    /// <summary>
    /// The department filter goes in the query string and the POST has no content. Null omits the
    /// parameter, while 5 gives .../checks/validate?departmentId=5.
    /// </summary>
    public async Task<bool> ValidateChecksAsync(int? departmentId)
    {
        var url = departmentId == null ? $"{OfacEndpoint}/checks/validate" : $"{OfacEndpoint}/checks/validate?departmentId={departmentId}";
        var result = await HttpClient.PostAsync(url, null);

        if (!result.IsSuccessStatusCode)
        {
            var apiResponse = await result.Content.ReadFromJsonAsync<ApiResponse<object>>();
            ErrorHandler?.ProcessApiError(apiResponse);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns false after reporting a non-success status, true otherwise.
    /// </summary>
    public async Task<bool> ValidateManualChecksAsync(int namedPartyId)
    {
        var url = $"{OfacEndpoint}/manual-checks/validate-ofac?namedPartyId={namedPartyId}";
        var result = await HttpClient.PostAsync(url, null);

        if (!result.IsSuccessStatusCode)
        {
            var apiResponse = await result.Content.ReadFromJsonAsync<ApiResponse<object>>();
            ErrorHandler?.ProcessApiError(apiResponse);
            return false;
        }

        return true;
    }
}
