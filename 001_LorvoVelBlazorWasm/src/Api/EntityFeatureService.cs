/*
 * Generic CRUD client for one entity resource: every request targets "/api/v1/{EntityEndpoint}",
 * and each operation parses the JSON ApiResponse envelope, reports failures to the error handler
 * instead of throwing, and returns data, default or a bool. GetAllAsync goes through SearchAsync
 * with an empty request, and the CreateQueryString helpers build query strings for subclasses.
 */
using LorvoVel.Domain.Extensions;
using LorvoVel.Shared.Api;
using LorvoVel.Shared.Queries;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Web;
using LorvoVel.Shared.Dtos;
using LorvoVel.BlazorWasm.Shared;

namespace LorvoVel.BlazorWasm.Api;

public abstract class EntityFeatureService<TOutDto, TCreateDto, TUpdateDto>
    : ApiService
{
    /// <summary>
    /// Resource segment of every route, fixed per subclass at construction.
    /// </summary>
    protected readonly string EntityEndpoint;

    protected EntityFeatureService(HttpClient httpClient, string entityEndpoint, IErrorHandlerAccessor errorHandlerAccessor)
        : base(httpClient, errorHandlerAccessor)
    {
        EntityEndpoint = entityEndpoint;
    }

    /// <summary>
    /// Posts the request as JSON to the search route; unlike GetAsync, a null body is tolerated and
    /// yields null.
    /// </summary>
    public virtual async Task<ListResultDto<TOutDto>> SearchAsync(SearchRequest request)
    {
        var response = await HttpClient.PostAsJsonAsync($"{ApiPathPrefix}/{EntityEndpoint}/search", request);
        var apiResponse = await response.Content.ReadFromJsonAsync<ApiResponse<ListResultDto<TOutDto>>>();

        if (apiResponse != null && apiResponse.Code != ApiResponseCode.Success)
            ErrorHandler?.ProcessApiError(apiResponse);
        return apiResponse?.Data;
    }

    public virtual async Task<ListResultDto<TOutDto>> GetAllAsync()
    {
        // A default SearchRequest carries no filters set here, so the result is whatever the
        // server returns for that request.
        var searchRequest = new SearchRequest();
        return await SearchAsync(searchRequest);
    }

    /// <summary>
    /// When the status is not 2xx, the body is parsed, passed to the handler, and false is
    /// returned; the body is only read in that case.
    /// </summary>
    public virtual async Task<bool> DeleteAsync(int id)
    {
        var response = await HttpClient.DeleteAsync($"{ApiPathPrefix}/{EntityEndpoint}?id={id}");

        if (!response.IsSuccessStatusCode)
        {
            var apiResponse = await response.Content.ReadFromJsonAsync<ApiResponse<object>>();
            ErrorHandler?.ProcessApiError(apiResponse);
            return false;
        }

        return true;
    }

    public virtual async Task<TOutDto> CreateAsync(TCreateDto entity)
    {
        var response = await HttpClient.PostAsJsonAsync($"{ApiPathPrefix}/{EntityEndpoint}", entity);

        // A 400 is checked first because its body carries a message string as Data, which is shown
        // directly; other responses are parsed as the DTO envelope.
        if (response.StatusCode == System.Net.HttpStatusCode.BadRequest)
        {
            var errorResponse = await response.Content.ReadFromJsonAsync<ApiResponse<string>>();
            ErrorHandler?.ShowErrorMessage(errorResponse?.Data);
            return default;
        }

        var apiResponse = await response.Content.ReadFromJsonAsync<ApiResponse<TOutDto>>();

        // A non-2xx status or a non-success Code reports the error, but Data is still returned.
        if (!response.IsSuccessStatusCode || apiResponse.Code != ApiResponseCode.Success)
            ErrorHandler?.ProcessApiError(apiResponse);

        return apiResponse.Data;
    }

    public virtual async Task<bool> UpdateAsync(int id, TUpdateDto entity)
    {
        var response = await HttpClient.PutAsJsonAsync($"{ApiPathPrefix}/{EntityEndpoint}?id={id}", entity);

        if (!response.IsSuccessStatusCode)
        {
            var apiResponse = await response.Content.ReadFromJsonAsync<ApiResponse<object>>();
            ErrorHandler?.ProcessApiError(apiResponse);
            return false;
        }

        return true;
    }

    public virtual async Task<TOutDto> GetAsync(int id)
    {
        var response = await HttpClient.GetAsync($"{ApiPathPrefix}/{EntityEndpoint}/{id}");
        var apiResponse = await response.Content.ReadFromJsonAsync<ApiResponse<TOutDto>>();

        if (apiResponse.Code != ApiResponseCode.Success)
            ErrorHandler?.ProcessApiError(apiResponse);

        return apiResponse.Data;
    }

    protected string CreateQueryString(
        Dictionary<string, string> parameters,
        bool omitBlanks = true
    )
    {
        // Parsing an empty string yields an empty collection whose ToString joins URL-encoded
        // key=value pairs with '&'.
        var collection = HttpUtility.ParseQueryString(string.Empty);

        // With omitBlanks, entries for which IsNotEmpty(true) is false are skipped; with it off,
        // every entry is written.
        foreach (var kvp in parameters.Where(v => !omitBlanks || v.Value.IsNotEmpty(true)))
            collection[kvp.Key] = kvp.Value;

        return collection.ToString();
    }

    protected string CreateQueryString(
        Dictionary<string, object> parameters,
        bool omitBlanks = true
        )
    {
        // Values are converted with ToString, null staying null, then go through the string
        // overload.
        return CreateQueryString(
            parameters.ToDictionary(kvp => kvp.Key, kvp => kvp.Value?.ToString()),
            omitBlanks
        );
    }
}
