using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Api;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Api;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.NotificationDtos;
using LorvoVel.Shared.Queries;
using LorvoVel.Shared.Services.Report;

namespace LorvoVel.BlazorWasm.Services;

public class NotificationService : EntityFeatureService<NotificationOutDto, NotificationCreateDto, NotificationUpdateDto>
{
    public NotificationService(HttpClient httpClient, IErrorHandlerAccessor errorHandlerAccessor)
        : base(httpClient, "notification", errorHandlerAccessor)
    {
    }

    public async Task<ListResultDto<NotificationOutDto>> SearchAsync(SearchRequest request)
    {
        var response = await HttpClient.PostAsJsonAsync(
            $"/api/v1/{EntityEndpoint}/search",
            request);
        var apiResult = await response.Content.ReadFromJsonAsync<ApiResponse<ListResultDto<NotificationOutDto>>>();

        if (apiResult != null && apiResult.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(apiResult);
        }

        return apiResult?.Data;
    }

    public virtual async Task<bool> MarkAsRead(int notificationId, bool isRead = true)
    {
        var response = await HttpClient.PostAsJsonAsync($"{ApiPathPrefix}/{EntityEndpoint}/{notificationId}/markAsRead", true);
        if (!response.IsSuccessStatusCode)
        {
            var apiResult = await response.Content.ReadFromJsonAsync<ApiResponse>();
            ErrorHandler?.ProcessApiError(apiResult);
            return false;
        }

        return true;
    }

    public async Task<bool> MarkAsUnRead(int notificationId, bool isRead = false)
    {
        var response = await HttpClient.PostAsJsonAsync($"{ApiPathPrefix}/{EntityEndpoint}/{notificationId}/markAsRead", false);
        if (!response.IsSuccessStatusCode)
        {
            var apiResult = await response.Content.ReadFromJsonAsync<ApiResponse>();
            ErrorHandler?.ProcessApiError(apiResult);
            return false;
        }

        return true;
    }

    public async Task<int> GetUnreadAmount()
    {
        var response =
            await HttpClient.GetAsync(
                $"/api/v1/{EntityEndpoint}/unreadAmount");
        var apiResult =
            await response.Content.ReadFromJsonAsync<ApiResponse<int>>();
        if (apiResult != null && apiResult.Code != ApiResponseCode.Success)
        {
            ErrorHandler?.ProcessApiError(apiResult);
            return 0;
        }

        return apiResult?.Data ?? 0;
    }

    public async Task<bool> SendEndOfMonthNotification(EndOfMonthReportCondition endOfMonthReportCondition)
    {
        var uri = $"/api/v1/{EntityEndpoint}/endOfMonth";

        var response = await HttpClient.PostAsJsonAsync(uri, endOfMonthReportCondition);

        if (!response.IsSuccessStatusCode)
        {
            var apiResult = await response.Content.ReadFromJsonAsync<ApiResponse>();

            if (apiResult != null)
                ErrorHandler?.ProcessApiError(apiResult);

            return false;
        }

        return true;
    }
}
