/*
 * GL account client that adds a lookup by account numbers, posting the list as a JSON array to
 * /api/v1/{EntityEndpoint}/find/by-number.
 */
using System.Net.Http.Json;
using LorvoVel.BlazorWasm.Api;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Api;
using LorvoVel.Shared.Dtos.GLAccountDtos;

namespace LorvoVel.BlazorWasm.Services;

public class GLAccountService : EntityFeatureService<GLAccountOutDto, GLAccountCreateDto, GLAccountInDto>
{
    public GLAccountService(HttpClient httpClient, IErrorHandlerAccessor errorHandlerAccessor) : base(httpClient, "glAccount", errorHandlerAccessor) {}

    public virtual async Task<IEnumerable<GLAccountOutDto>> ByNumbersAsync(List<int> numbers)
    {
        var          response  = await HttpClient.PostAsJsonAsync($"{"/api/v1/"}{EntityEndpoint}{"/find/by-number"}", numbers);
        var          apiResult = await response.Content.ReadFromJsonAsync<ApiResponse<IEnumerable<GLAccountOutDto>>>();
        // A null envelope skips error reporting and yields null; a non-Success envelope is
        // reported and its Data still returned.
        if (apiResult != null && apiResult.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(apiResult);
        }

        return apiResult?.Data;
    }
}
