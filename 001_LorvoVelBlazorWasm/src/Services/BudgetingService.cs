/*
 * Wraps the budgeting HTTP endpoints for the Blazor client and reports each outcome through the
 * inherited ErrorHandler. Read calls unwrap an ApiResponse envelope and fall back to an empty DTO
 * or list when Data is null. Write calls send JSON; on a non-2xx status they try to parse the
 * error envelope, and show a generic message if that parse throws. GenerateBudgets starts a server
 * run and then polls GetBudgetingStatus with the returned run id, relaying step names to the
 * loader until the run stops reporting Running.
 */
using LorvoVel.BlazorWasm.Api;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Api;
using LorvoVel.Shared.Dtos.Budgeting;
using LorvoVel.Shared.Dtos.DivisionBalancing;
using System.Net;
using System.Net.Http.Json;

namespace LorvoVel.BlazorWasm.Services;

public class BudgetingService : EntityFeatureService<BudgetOutDto, CalculateBudgetDto, CalculateBudgetDto>
{
    /// <summary>
    /// Shared loading overlay. Long-running calls show it before their try block and hide it in
    /// finally, so it is cleared even when a request throws.
    /// </summary>
    private readonly Loader _loader;

    public BudgetingService(HttpClient httpClient, IErrorHandlerAccessor errorHandlerAccessor, ILoaderAccessor loaderAccessor) : base(httpClient, "budgeting", errorHandlerAccessor)
    {
        _loader = loaderAccessor.Loader;
    }

    /// <summary>
    /// Returns an empty BudgetFactorDto rather than null on every failure path. The success message
    /// appears only when Data is present.
    /// </summary>
    public async Task<BudgetFactorDto> UpdateBudgetFactorAsync(BudgetFactorDto factor)
    {
        var response = await HttpClient.PostAsJsonAsync("/api/v1/budgeting/budget-factors", factor);

        if (!response.IsSuccessStatusCode)
        {
            try
            {
                // An error body that is not valid JSON makes this call throw, which falls through
                // to the generic message below.
                var apiResponse = await response.Content.ReadFromJsonAsync<ApiResponse<object>>();
                ErrorHandler?.ProcessApiError(apiResponse!);
            }
            catch (Exception)
            {
                ErrorHandler?.ShowErrorMessage("Internal Server Error Occurred");
            }

            return new BudgetFactorDto();
        }

        var budgetFactoryResult = await response.Content.ReadFromJsonAsync<ApiResponse<BudgetFactorDto>>();

        // A 2xx response can still carry a non-success Code. That code is reported, and any Data
        // that came with it is still returned along with the success message.
        if (budgetFactoryResult != null && budgetFactoryResult.Code != ApiResponseCode.Success)
            ErrorHandler?.ProcessApiError(budgetFactoryResult);

        if (budgetFactoryResult?.Data != null)
        {
            ErrorHandler?.ShowSuccessMessage("Budget Factor updated");
            return budgetFactoryResult.Data;
        }

        return new BudgetFactorDto();
    }

    /// <summary>
    /// The optional ids are appended only when they have values. For example, officerId null and
    /// accountId 7 give "departmentId=…&amp;taxYear=…&amp;accountId=7".
    /// </summary>
    public async Task<BudgetFactorDto> GetBudgetFactor(int departmentId, int taxYear, int? officerId, int? accountId = null)
    {
        var queryString = $"departmentId={departmentId}&taxYear={taxYear}";

        if (officerId.HasValue)
            queryString += $"&officerId={officerId}";

        if (accountId.HasValue)
            queryString += $"&accountId={accountId}";

        var budgetFactorResponse = await HttpClient.GetAsync($"/api/v1/budgeting/budget-factors?{queryString}");
        var budgetFactorResult = await budgetFactorResponse.Content.ReadFromJsonAsync<ApiResponse<BudgetFactorDto>>();

        // The HTTP status is not checked here; whatever body returns is read as the envelope.
        if (budgetFactorResult!.Code != ApiResponseCode.Success)
            ErrorHandler?.ProcessApiError(budgetFactorResult);

        return budgetFactorResult.Data ?? new BudgetFactorDto();
    }

    public async Task GenerateBudgets(CalculateBudgetDto budgetRequest)
    {
        _loader.Show("Calculating budgets...");
        try
        {
            var response = await HttpClient.PostAsJsonAsync("/api/v1/budgeting/budget", budgetRequest);

            if (!response.IsSuccessStatusCode)
            {
                try
                {
                    var apiResponse = await response.Content.ReadFromJsonAsync<ApiResponse<object>>();
                    ErrorHandler?.ProcessApiError(apiResponse!);
                }
                catch (Exception)
                {
                    ErrorHandler?.ShowErrorMessage("Internal Server Error Occurred");
                }
            }
            else
            {
                // A successful start returns the run id as the string Data of the envelope.
                var runIdResult = await response.Content.ReadFromJsonAsync<ApiResponse<string>>();
                var runId = runIdResult!.Data;

                // currentCount is never reset, so the 10 retries at 1-second intervals are a total
                // for the whole run, not a count per poll. Once 10 null results have been used up,
                // the next null ends polling at once.
                var retries = 10;
                var currentCount = 0;
                var interval = (int)TimeSpan.FromSeconds(1).TotalMilliseconds;
                EndOfDayStateDto? budgetingState;
                do
                {
                    // Repeats the status call while it yields null, which happens on a 404 or an
                    // error code, e.g. before the run is visible, until retries are exhausted.
                    while (true)
                    {
                        budgetingState = await GetBudgetingStatus(runId!);

                        if (budgetingState is not null || currentCount >= retries)
                            break;

                        currentCount++;
                        await Task.Delay(interval);
                    }

                    // A state that is still null after retries leaves the outer loop and leads to
                    // the failure message.
                    if (budgetingState is null)
                        break;

                    if (!string.IsNullOrEmpty(budgetingState.LastExecutedStepName))
                    {
                        _loader.UpdateMessage(budgetingState.LastExecutedStepName);
                    }

                    // Spaces successive status polls one second apart while the run reports
                    // Running.
                    await Task.Delay(interval);
                } while (budgetingState is not null && budgetingState.Status == LorvoVel.Shared.WorkflowStatus.Running);

                // Only Completed counts as success. A null state or any other final status shows
                // the failure message.
                if (budgetingState is not null && budgetingState.Status == LorvoVel.Shared.WorkflowStatus.Completed)
                {
                    ErrorHandler?.ShowSuccessMessage("Budgets generated");
                }
                else
                {
                    ErrorHandler?.ShowErrorMessage("Failed generating budgets");
                }
            }
        }
        finally
        {
            _loader.Hide();
        }
    }

    /// <summary>
    /// Uses PUT on the same budget route that GenerateBudgets POSTs to. Error handling and loader
    /// use match the other write calls.
    /// </summary>
    public async Task CreateOrUpdateBudgets(UpdateBudgetsDto budgetUpdates)
    {
        _loader.Show("Saving budgets...");
        try
        {
            var response = await HttpClient.PutAsJsonAsync($"/api/v1/budgeting/budget", budgetUpdates);

            if (!response.IsSuccessStatusCode)
            {
                try
                {
                    var apiResponse = await response.Content.ReadFromJsonAsync<ApiResponse<object>>();
                    ErrorHandler?.ProcessApiError(apiResponse!);
                }
                catch (Exception)
                {
                    ErrorHandler?.ShowErrorMessage("Internal Server Error Occurred");
                }
            }
            else
            {
                ErrorHandler?.ShowSuccessMessage("Budgets saved");
            }
        }
        finally
        {
            _loader.Hide();
        }
    }

    /// <summary>
    /// Sends the whole list in one POST. Success is judged by the HTTP status alone, not by the
    /// envelope Code.
    /// </summary>
    public async Task UpdateCropIncome(List<UpdateCropIncomeBudgetDto> budgetUpdates)
    {
        _loader.Show("Saving budgets...");
        try
        {
            var response = await HttpClient.PostAsJsonAsync($"/api/v1/budgeting/crop-income", budgetUpdates);

            if (!response.IsSuccessStatusCode)
            {
                try
                {
                    var apiResponse = await response.Content.ReadFromJsonAsync<ApiResponse<object>>();
                    ErrorHandler?.ProcessApiError(apiResponse!);
                }
                catch (Exception)
                {
                    ErrorHandler?.ShowErrorMessage("Internal Server Error Occurred");
                }
            }
            else
            {
                ErrorHandler?.ShowSuccessMessage("Budgets saved");
            }
        }
        finally
        {
            _loader.Hide();
        }
    }

    public async Task<List<CropIncomeInfoOutDto>> GetCropIncomeBudgetInfo(int accountId, int farmId, int budgetYear)
    {
        // For example, accountId 4, farmId 9 and budgetYear Y give
        // "accountId=4&farmId=9&budgetYear=Y".
        var queryString = $"accountId={accountId}" +
            $"&farmId={farmId}" +
            $"&budgetYear={budgetYear}";

        var result = await HttpClient.GetAsync($"/api/v1/budgeting/crop-income-info?{queryString}");
        var apiResult = await result.Content.ReadFromJsonAsync<ApiResponse<List<CropIncomeInfoOutDto>>>();

        if (apiResult!.Code != ApiResponseCode.Success)
            ErrorHandler?.ProcessApiError(apiResult);

        return apiResult.Data ?? new List<CropIncomeInfoOutDto>();
    }

    /// <summary>
    /// Returns null for a 404, for a non-success Code (after reporting it), or for an empty body.
    /// GenerateBudgets treats each of these as "retry".
    /// </summary>
    private async Task<EndOfDayStateDto?> GetBudgetingStatus(string runId)
    {
        var result = await HttpClient.GetAsync($"/api/v1/budgeting/budget/{runId}/status");

        if (result.StatusCode == HttpStatusCode.NotFound)
        {
            return null;
        }

        var apiResult = await result.Content.ReadFromJsonAsync<ApiResponse<EndOfDayStateDto>>();

        if (apiResult != null && apiResult.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(apiResult);
            return null;
        }

        return apiResult?.Data;
    }
}
