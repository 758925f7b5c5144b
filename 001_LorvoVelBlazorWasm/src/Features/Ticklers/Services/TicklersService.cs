/*
 * Client-side access to tickler records over HTTP, built on a shared entity service bound to the
 * "tickler" endpoint. It adds an account-filtered search, a per-account count, a lookup that
 * merges a pending debit/credit transaction pair into one DTO, and a set-processed call. Failed
 * responses go to the inherited error handler when one is present. Callers then get defaults
 * rather than an exception, except when the pending transaction data has an unexpected shape.
 */
using System.Net.Http.Json;
using LorvoVel.BlazorWasm.Api;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Api;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.TransactionDtos;
using LorvoVel.Shared.Dtos.Tickler;
using LorvoVel.Shared.Queries;

namespace LorvoVel.BlazorWasm.Features.Ticklers.Services
{
    public class TicklersService : EntityFeatureService<TicklerOutDto, TicklerCreateDto, TicklerUpdateDto>
    {
        public TicklersService(HttpClient httpClient, IErrorHandlerAccessor errorHandlerAccessor) : base(httpClient, "tickler", errorHandlerAccessor)
        {
        }

        public Task<ListResultDto<TicklerOutDto>> SearchAsync(SearchRequest request, int? accountId = null)
        {
            if (accountId != null)
            {
                // The filter is added to the caller's own request object, and only when its
                // Filters list already exists.
                request.Filters?.Add(new QueryFilter("Account.Id", "eq", accountId));
            }

            return base.SearchAsync(request);
        }

        public async Task<int> GetTicklersCountAsync(int? accountId)
        {
            // A null account skips the HTTP call and reports zero.
            if (accountId is null)
            {
                return 0;
            }

            // For account 5 this requests "{prefix}/tickler/5/ticklers/count".
            var response = await HttpClient.GetAsync($"{ApiPathPrefix}/{EntityEndpoint}/{accountId}/ticklers/count");

            if (!response.IsSuccessStatusCode)
            {
                var err = await response.Content.ReadFromJsonAsync<ApiResponse<object>>();
                ErrorHandler?.ProcessApiError(err);
                // On failure the error body is handed to the handler and the count falls back to
                // zero.
                return 0;
            }

            var result = await response.Content.ReadFromJsonAsync<ApiResponse<int>>();
            return result.Data;
        }

        public async Task<DebitCreditTransactionDto> GetPendingTransactionsDataAsync(int ticklerId)
        {
            var response = await HttpClient.GetAsync($"{ApiPathPrefix}/{EntityEndpoint}/{ticklerId}/getPendingTransactionsData");
            var jsonResult = await response.Content.ReadFromJsonAsync<ApiResponse<List<TransactionOutDto>>>();

            // Success is judged by the Code in the response body, not the HTTP status, and
            // processing continues afterwards with Data possibly null.
            if (jsonResult.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(jsonResult);
            }

            var transactions = jsonResult.Data ?? new List<TransactionOutDto>();

            if (!transactions.Any())
            {
                return new DebitCreditTransactionDto();
            }

            // Non-empty data must be exactly one pair; three entries, for example, throws here.
            if (transactions.Count != 2)
            {
                throw new Exception("Tickler transactions data is corrupted.");
            }

            // Single throws unless exactly one entry has each type id, so two entries with type 1
            // also fail.
            var debitTransaction = transactions.Single(t => t.TransactionType.Id == 1);
            var creditTransaction = transactions.Single(t => t.TransactionType.Id == 2);

            // Every field comes from the debit entry except CreditGLAccountId; a missing GL
            // account maps to 0.
            var result = new DebitCreditTransactionDto
            {
                Description = debitTransaction.Description,
                Amount = debitTransaction.Amount,
                CheckNumber = debitTransaction.CheckNumber,
                AutoCheck = debitTransaction.AutoCheck,
                BulkPost = debitTransaction.BulkPost,
                CreditGLAccountId = creditTransaction.GLAccount?.Id ?? 0,
                DebitGLAccountId = debitTransaction.GLAccount?.Id ?? 0,
                InvoiceNumber = debitTransaction.InvoiceNumber,
                NonCheckItem = debitTransaction.NonCheckItem,
                SuppressFee = debitTransaction.SuppressFee,
                Units = debitTransaction.Units,
                VendorId = debitTransaction.Vendor?.Id,
                TransactionSubTypeId = debitTransaction.TransactionSubType?.Id,
                SecurityId = debitTransaction.Security?.Id,
                PostingCodeId = debitTransaction.PostingCodeId
            };

            return result;
        }

        public async Task SetProcessedAsync(int departmentId, int officerId)
        {
            // Both ids travel in the query string and the POST has no body.
            var response = await HttpClient.PostAsync($"{ApiPathPrefix}/{EntityEndpoint}/set-processed?departmentId={departmentId}&officerId={officerId}", null);

            if (!response.IsSuccessStatusCode)
            {
                var err = await response.Content.ReadFromJsonAsync<ApiResponse<object>>();
                ErrorHandler?.ProcessApiError(err);
            }
        }
    }
}
