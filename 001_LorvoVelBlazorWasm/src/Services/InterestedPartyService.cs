/*
 * Interested party client whose only addition narrows the inherited search to one account.
 */
using LorvoVel.BlazorWasm.Api;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.InterestedPartyDtos;
using LorvoVel.Shared.Queries;

namespace LorvoVel.BlazorWasm.Services;

public class InterestedPartyService : EntityFeatureService<InterestedPartyOutDto, InterestedPartyCreateDto, InterestedPartyInDto>
{
    public InterestedPartyService(HttpClient httpClient, IErrorHandlerAccessor errorHandlerAccessor) : base(httpClient, "interestedparty", errorHandlerAccessor) {}

    public Task<ListResultDto<InterestedPartyOutDto>> SearchAsync(SearchRequest request, int accountId)
    {
        // Adds the filter Account.Id eq accountId to the caller's own request, so searching twice
        // with the same request adds the filter twice.
        request.Filters.Add(new QueryFilter("Account.Id", "eq", accountId));
        return SearchAsync(request);
    }
}
