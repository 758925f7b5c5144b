/*
 * Extends the generic entity service, configured with the owner endpoint, with three owner
 * lookups. Each lookup GETs a route under that endpoint and reads an ApiResponse body. A
 * non-success Code goes to the error handler before Data is returned. The account id sits in the
 * path for two lookups and is an optional query parameter for the user-related one.
 */
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Domain;
using System.ComponentModel.DataAnnotations;
using LorvoVel.BlazorWasm.Api;
using AutoMapper;
using LorvoVel.Shared.Dtos.OwnerDtos;
using System.Net.Http.Json;
using LorvoVel.Shared.Api;

namespace LorvoVel.BlazorWasm.Services;

public class OwnerService : EntityFeatureService<OwnerOutDto,OwnerCreateDto,  OwnerInDto>
{
    public OwnerService(HttpClient httpClient, IErrorHandlerAccessor errorHandlerAccessor)
        : base(httpClient, "owner", errorHandlerAccessor)
    {
    }

    /// <summary>
    /// The Data map is returned as sent, even after a non-success code has been reported.
    /// </summary>
    public async Task<Dictionary<int, string>> GetAccountPartyOwnerIds(int accountId)
    {
        var ownersResult = await HttpClient.GetAsync($"{ApiPathPrefix}/{EntityEndpoint}/owner-party-ids/{accountId}");
        var ownersResponse = await ownersResult.Content.ReadFromJsonAsync<ApiResponse<Dictionary<int, string>>>();
        if (ownersResponse.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(ownersResponse);
        }

        return ownersResponse.Data;
    }
    public async Task<ICollection<OwnerOutDto>> GetUserRelatedOwners(int? accountId)
    {
        var endpoint = "/api/v1/" + EntityEndpoint + "/user-related-owners";
        // Null accountId omits the query; for example, 12 gives
        // .../user-related-owners?accountId=12.
        if (accountId != null)
        {
            endpoint = $"{endpoint}?accountId={accountId}";
        }
        var ownersResult = await HttpClient.GetAsync(endpoint);
        var ownersResponse = await ownersResult.Content.ReadFromJsonAsync<ApiResponse<ICollection<OwnerOutDto>>>();
        if (ownersResponse.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(ownersResponse);
        }

        return ownersResponse.Data;
    }


    public async Task<ICollection<OwnerOutDto>> GetValidOwnersAsync(int accountId)
    {
        var result = await HttpClient.GetAsync($"{ApiPathPrefix}/{EntityEndpoint}/valid-owners/{accountId}");
        var response = await result.Content.ReadFromJsonAsync<ApiResponse<ICollection<OwnerOutDto>>>();
        // Unlike the other two lookups, a null body skips error handling and returns null.
        if (response != null && response.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(response);
        }

        return response?.Data;
    }
}
