/*
 * Wraps the server's farm operator endpoints for the Blazor client, building on the generic entity
 * service bound to the "farmOperator" endpoint. It adds an account-filtered search, a count and a
 * full list per account, and a lookup of a farm's primary operator. Each call reads an ApiResponse
 * envelope and passes any non-success code to the error handler, if one is set. The call then
 * still returns whatever Data came back.
 */
using LorvoVel.BlazorWasm.Api;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Api;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.FarmOperator;
using LorvoVel.Shared.Queries;
using System.Net;
using System.Net.Http.Json;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.FarmOperators;

public class FarmOperatorService : EntityFeatureService<FarmOperatorOutDto, FarmOperatorCreateDto, FarmOperatorUpdateDto>
{
    public FarmOperatorService(HttpClient httpClient, IErrorHandlerAccessor errorHandlerAccessor) : base(httpClient, "farmOperator", errorHandlerAccessor)
    {

    }

    public Task<ListResultDto<FarmOperatorOutDto>> SearchAsync(SearchRequest request, int accountId)
    {
        // The filter is appended to the caller's request object itself, so passing the same
        // request twice adds the account filter twice.
        request.Filters.Add(new("Farm.Account.Id", "eq", accountId));

        return SearchAsync(request);
    }


    public async Task<int> GetFarmOperatorsCountAsync(int accountId)
    {
        // The account id sits in the path after the entity endpoint, giving
        // prefix/farmOperator/{accountId}/farmOperators/count.
        var response = await HttpClient.GetAsync($"{ApiPathPrefix}/{EntityEndpoint}/{accountId}/farmOperators/count");
        var apiResponse = await response.Content.ReadFromJsonAsync<ApiResponse<int>>();
        if (apiResponse!.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(apiResponse);
        }

        return apiResponse!.Data!;
    }

    public async Task<List<FarmOperatorOutDto>> GetFarmOperatorsAsync(int accountId)
    {
        var response = await HttpClient.GetAsync($"{ApiPathPrefix}/{EntityEndpoint}/{accountId}/farmOperators");
        var apiResponse = await response.Content.ReadFromJsonAsync<ApiResponse<List<FarmOperatorOutDto>>>();
        if (apiResponse!.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(apiResponse);
        }

        // A null Data becomes an empty list, so callers such as the OFAC validation can enumerate
        // the result without a null check.
        return apiResponse.Data ?? new List<FarmOperatorOutDto>();
    }

    public async Task<FarmOperatorOutDto?> GetPrimaryFarmOperatorAsync(int farmId)
    {
        var httpResponse = await HttpClient.GetAsync($"{ApiPathPrefix}/{EntityEndpoint}/{farmId}/primaryFarmOperator");

        // A 204 response means the farm has no primary operator, and it returns null before the
        // empty body would be read as JSON.
        if (httpResponse.StatusCode == HttpStatusCode.NoContent)
        {
            return null;
        }

        var apiResponse = await httpResponse.Content.ReadFromJsonAsync<ApiResponse<FarmOperatorOutDto>>();

        if (apiResponse!.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(apiResponse);
        }

        return apiResponse.Data;
    }
}
