/*
 * Adds no calls of its own: every tax bill request comes from the generic entity service, typed
 * with the out, create and update DTOs and given the name "taxbill".
 */
using LorvoVel.BlazorWasm.Api;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Api;
using LorvoVel.Shared.Dtos.TaxBill;
using System.Net.Http.Json;

namespace LorvoVel.BlazorWasm.Services;

/// <summary>Tax bill CRUD.</summary>
public class TaxBillService : EntityFeatureService<TaxBillOutDto, TaxBillCreateDto, TaxBillUpdateDto>
{
    public TaxBillService(HttpClient httpClient, IErrorHandlerAccessor errorHandlerAccessor)
        : base(httpClient, "taxbill", errorHandlerAccessor)
    {
    }
}
