/*
 * Binds the generic entity service to the "asset" resource and adds a lookup that searches for
 * assets whose SecurityId equals the given id.
 */
using LorvoVel.BlazorWasm.Api;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Api;
using LorvoVel.Shared.Dtos.AssetDtos;
using LorvoVel.Shared.Queries;
using System.Net.Http.Json;

namespace LorvoVel.BlazorWasm.Services
{
    public class AssetService : EntityFeatureService<AssetOutDto, AssetCreateDto, AssetInDto>
    {
        public AssetService(HttpClient httpClient, IErrorHandlerAccessor errorHandlerAccessor) : base(httpClient, "asset", errorHandlerAccessor)
        {
        }

        public Task<LorvoVel.Shared.Dtos.ListResultDto<AssetOutDto>?> SearchBySecurityIdAsync(int securityId)
        {
            // nameof keeps the filter field tied to AssetInDto.SecurityId, so renaming that
            // property also updates the query key.
            var request = new SearchRequest(0, 10, null, new List<QueryFilter>() { new QueryFilter(nameof(AssetInDto.SecurityId), "eq", securityId) });
            return SearchAsync(request);
        }
    }
}
