/*
 * Fetches the lookup lists from /api/v1/lookups once and caches them on the instance. It also
 * posts or puts single lookups, reporting failures through the ErrorHandler taken from the
 * accessor at construction. GetLookupsAsync and GetPostingTransactionTypesAsync both go through
 * LoadLookupsAsync, so the first caller pays for the request.
 */
using System.Net.Http.Json;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Api;
using LorvoVel.Shared.Dtos;

namespace LorvoVel.BlazorWasm.Utilities;

public class LookupService
{
    private HttpClient _http;
    /// <summary>
    /// The semaphore is static, so one gate serializes loading across every instance. A second
    /// caller waits, then finds LoadedLookups set and returns without a request.
    /// </summary>
    private static readonly SemaphoreSlim _semaphore = new(1);
    public virtual LoadLookupsModel? LoadedLookups { get; set; }
    public ErrorHandler? ErrorHandler { get; set; }

    public LookupService(HttpClient http, IErrorHandlerAccessor errorHandlerAccessor)
    {
        ArgumentNullException.ThrowIfNull(_http = http);
        ErrorHandler = errorHandlerAccessor.ErrorHandler;
    }

    public async Task LoadLookupsAsync()
    {
        await _semaphore.WaitAsync();
        try
        {
            if (LoadedLookups is not null)
            {
                return;
            }

            var apiResponse = await _http.GetFromJsonAsync<ApiResponse<LoadLookupsModel>>("/api/v1/lookups");
            // If the request throws, LoadedLookups stays null and the semaphore is still released,
            // so the next call tries again.
            LoadedLookups = apiResponse!.Data;
        }
        finally
        {
            _semaphore.Release();
        }
    }

    public virtual async Task<LoadLookupsModel?> GetLookupsAsync()
    {
        await LoadLookupsAsync();
        return LoadedLookups;
    }

    public async Task<IEnumerable<LookupDto>?> GetPostingTransactionTypesAsync()
    {
        var lookups = await GetLookupsAsync();
        // 2 and 8 are cancel post which isn't selected in the UI
        HashSet<int> ignoredOperationTypes = new() { 2, 8 };
        return lookups!.OperationTypes.Where(t => !ignoredOperationTypes.Contains(t.Id));
    }

    public async Task<int?> AddLookupAsync(LookupInDto lookup)
    {
        var response = await _http.PostAsJsonAsync("/api/v1/lookup-add", lookup);
        // On failure the error body is read as an ApiResponse and handed to ProcessApiError. If
        // that read throws, a generic message is shown instead, and the caller gets null.
        if (!response.IsSuccessStatusCode)
        {
            try
            {
                var error = await response.Content.ReadFromJsonAsync<ApiResponse<object>>();
                ErrorHandler?.ProcessApiError(error!);
            }
            catch (Exception)
            {
                ErrorHandler?.ShowErrorMessage("Internal Server Error Occurred");
            }

            return null;
        }

        var apiResponse = await response.Content.ReadFromJsonAsync<ApiResponse<int>>();
        return apiResponse!.Data;
    }

    public async Task<bool> UpdateLookupAsync(LookupInDto lookup)
    {
        var response = await _http.PutAsJsonAsync("/api/v1/lookup-update", lookup);
        if (!response.IsSuccessStatusCode)
        {
            try
            {
                var error = await response.Content.ReadFromJsonAsync<ApiResponse<object>>();
                ErrorHandler?.ProcessApiError(error!);
            }
            catch (Exception)
            {
                ErrorHandler?.ShowErrorMessage("Internal Server Error Occurred");
            }

            // Failures are reported the same way as in AddLookupAsync, and the caller gets false.
            return false;
        }

        return true;
    }
}
