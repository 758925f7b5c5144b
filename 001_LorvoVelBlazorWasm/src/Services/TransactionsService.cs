/*
 * Client-side service that wraps the transaction HTTP API and adds a few local rules about what
 * the UI may do with a transaction. Request methods share one shape: build a route, send the
 * request, read an ApiResponse wrapper, hand any non-success result to ErrorHandler, and return
 * the payload. On failure they return null, false or -1 instead of throwing. Most routes are built
 * from EntityEndpoint, while the settlement routes are fixed paths. HttpClient and ErrorHandler
 * come from the base class and are shared by every call, and the Can* and GetStatementFlag checks
 * need no network access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Api;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Api;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.SettlementDtos;
using LorvoVel.Shared.Dtos.TransactionDtos;
using LorvoVel.Shared.Queries;

namespace LorvoVel.BlazorWasm.Services
{
    public class TransactionsService : EntityFeatureService<TransactionOutDto, TransactionCreateDto, TransactionInDto>
    {
        /// <summary>
        /// "transaction" goes to the base constructor with the client and error handler accessor.
        /// The methods below read HttpClient, ApiPathPrefix, EntityEndpoint and ErrorHandler from
        /// that base.
        /// </summary>
        public TransactionsService(HttpClient httpClient, IErrorHandlerAccessor errorHandlerAccessor)
            : base(httpClient, "transaction", errorHandlerAccessor)
        {
        }

        public async Task<TransactionDetailsDto> GetTransactionDetails(int sequenceNumber)
        {
            var response = await HttpClient.GetAsync($"{ApiPathPrefix}/{EntityEndpoint}/details/{sequenceNumber}");

            // The body is read whatever the HTTP status, so an error reply is still parsed as the
            // same wrapper type.
            var result = await response.Content.ReadFromJsonAsync<ApiResponse<TransactionDetailsDto>>();

            // Only a parsed wrapper whose Code is not Success is reported. Its Data is still
            // returned afterwards, and a null wrapper simply yields null.
            if (result != null && result.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(result);
            }

            return result?.Data;
        }

        /// <summary>
        /// A helper method which fills the transaction history record by sequence number.
        /// </summary>
        public async Task<List<TransactionOutDto>> GetTransactions(int sequenceNumber)
        {
            // A single equality filter on Sequence selects every record stored under that sequence
            // number.
            var query = new SearchRequest(0, 0, null, new List<QueryFilter>
            {
                new QueryFilter("Sequence", "eq", sequenceNumber)
            });

            var results = await SearchAsync(query);

            // A null search result becomes an empty list, so callers can iterate without a null
            // check.
            return results?.Items.ToList() ?? new List<TransactionOutDto>();
        }

        /// <summary>
        /// Posts the transaction, it turns the current transaction sequence number into a real transaction with the supplied sequence number as the reference.
        /// </summary>
        /// <returns>True if it's posted successfully or false if Api returned an error.</returns>
        public async Task<bool> PostTransaction(int sequenceNumber)
        {
            // This is a body-less POST, and success is judged only by the HTTP status code, not by
            // a Code field in the reply.
            var response = await HttpClient.PostAsync($"{ApiPathPrefix}/{EntityEndpoint}/post/{sequenceNumber}", null);

            if (!response.IsSuccessStatusCode)
            {
                // The error body is parsed into a wrapper for the handler. Parse failures are not
                // caught here, unlike in GetCurrentTransactionSequence, so they reach the caller
                // as exceptions.
                var errorResponse = await response.Content.ReadFromJsonAsync<ApiResponse<object>>();
                ErrorHandler?.ProcessApiError(errorResponse);
                return false;
            }

            return true;
        }


        /// <summary>
        /// This follows the same pattern as PostTransaction against the reverse route: false after
        /// an error status, true otherwise.
        /// </summary>
        public async Task<bool> ReverseTransaction(int sequenceNumber)
        {
            var response = await HttpClient.PostAsync($"{ApiPathPrefix}/{EntityEndpoint}/reverse/{sequenceNumber}", null);

            if (!response.IsSuccessStatusCode)
            {
                var errorResponse = await response.Content.ReadFromJsonAsync<ApiResponse<object>>();
                ErrorHandler?.ProcessApiError(errorResponse);
                return false;
            }

            return true;
        }

        /// <summary>
        /// This follows the same pattern as PostTransaction against the suppress route.
        /// </summary>
        public async Task<bool> SuppressTransaction(int sequenceNumber)
        {
            var response = await HttpClient.PostAsync($"{ApiPathPrefix}/{EntityEndpoint}/suppress/{sequenceNumber}", null);

            if (!response.IsSuccessStatusCode)
            {
                var errorResponse = await response.Content.ReadFromJsonAsync<ApiResponse<object>>();
                ErrorHandler?.ProcessApiError(errorResponse);
                return false;
            }

            return true;
        }

        /// <summary>
        /// This follows the same pattern as PostTransaction against the unSuppress route.
        /// </summary>
        public async Task<bool> UnSuppressTransaction(int sequenceNumber)
        {
            var response = await HttpClient.PostAsync($"{ApiPathPrefix}/{EntityEndpoint}/unSuppress/{sequenceNumber}", null);

            if (!response.IsSuccessStatusCode)
            {
                var errorResponse = await response.Content.ReadFromJsonAsync<ApiResponse<object>>();
                ErrorHandler?.ProcessApiError(errorResponse);
                return false;
            }

            return true;
        }

        /// <summary>
        /// It returns -1 as a sentinel when the request fails or no wrapper can be read. This route
        /// uses a literal "/api/v1/" prefix instead of ApiPathPrefix.
        /// </summary>
        public async Task<int> GetCurrentTransactionSequence()
        {
            var response = await HttpClient.GetAsync($"/api/v1/{EntityEndpoint}/currentTransactionSequence");

            if (!response.IsSuccessStatusCode)
            {
                // If the error body is not a readable wrapper, a generic message is shown instead,
                // so the caller still gets -1 rather than an exception.
                try
                {
                    var errorResponse = await response.Content.ReadFromJsonAsync<ApiResponse<object>>();
                    ErrorHandler?.ProcessApiError(errorResponse);
                }
                catch (Exception)
                {
                    ErrorHandler?.ShowErrorMessage("Internal Server Error Occurred");
                }

                return -1;
            }

            // A success status can still carry a non-success Code, which is reported here.
            var result = await response.Content.ReadFromJsonAsync<ApiResponse<int>>();

            if (result != null && result.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(result);
            }

            // Data is an int, so the fallback applies only when the wrapper itself is null. A
            // parsed wrapper with a failure Code returns its Data unchanged.
            return result?.Data ?? -1;
        }

        /// <summary>
        /// The debit-credit create and update calls both use POST. Creation uses the
        /// post/debit-credit route, and the update uses edit/debit-credit rather than PUT.
        /// </summary>
        public async Task<ListResultDto<TransactionOutDto>> CreateDebitCreditTransactionAsync(DebitCreditTransactionDto entity)
        {
            var response = await HttpClient.PostAsJsonAsync($"/api/v1/{EntityEndpoint}/post/debit-credit", entity);

            var result = await response.Content.ReadFromJsonAsync<ApiResponse<ListResultDto<TransactionOutDto>>>();

            if (result != null && result.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(result);
            }

            return result?.Data;
        }

        public async Task<ListResultDto<TransactionOutDto>> UpdateDebitCreditTransactionAsync(DebitCreditTransactionDto entity)
        {
            var response = await HttpClient.PostAsJsonAsync($"/api/v1/{EntityEndpoint}/edit/debit-credit", entity);

            var result = await response.Content.ReadFromJsonAsync<ApiResponse<ListResultDto<TransactionOutDto>>>();

            if (result != null && result.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(result);
            }

            return result?.Data;
        }

        /// <summary>
        /// Both the create and update calls here return OwnerDistributionsTransactionDto items
        /// rather than TransactionOutDto.
        /// </summary>
        public async Task<ListResultDto<OwnerDistributionsTransactionDto>> CreateOwnerDistributionsTransactionAsync(OwnerDistributionsTransactionDto entity)
        {
            var response = await HttpClient.PostAsJsonAsync($"/api/v1/{EntityEndpoint}/post/owner-distributions", entity);

            var result = await response.Content.ReadFromJsonAsync<ApiResponse<ListResultDto<OwnerDistributionsTransactionDto>>>();

            if (result != null && result.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(result);
            }

            return result?.Data;
        }

        public async Task<ListResultDto<OwnerDistributionsTransactionDto>> UpdateOwnerDistributionsTransactionAsync(OwnerDistributionsTransactionDto entity)
        {
            // The update is a PUT to the route without the "post/" segment, which is the
            // convention the later update methods also follow.
            var response = await HttpClient.PutAsJsonAsync($"/api/v1/{EntityEndpoint}/owner-distributions", entity);

            var result = await response.Content.ReadFromJsonAsync<ApiResponse<ListResultDto<OwnerDistributionsTransactionDto>>>();

            if (result != null && result.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(result);
            }

            return result?.Data;
        }

        public async Task<ListResultDto<TransactionOutDto>> CreatePatronageTransactionAsync(PatronageTransactionDto entity)
        {
            var response = await HttpClient.PostAsJsonAsync($"/api/v1/{EntityEndpoint}/post/patronage", entity);

            var result = await response.Content.ReadFromJsonAsync<ApiResponse<ListResultDto<TransactionOutDto>>>();

            if (result != null && result.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(result);
            }

            return result?.Data;
        }

        /// <summary>
        /// The update returns PatronageTransactionDto items, while CreatePatronageTransactionAsync
        /// returns TransactionOutDto items.
        /// </summary>
        public async Task<ListResultDto<PatronageTransactionDto>> UpdatePatronageTransactionAsync(PatronageTransactionDto entity)
        {
            var response = await HttpClient.PutAsJsonAsync($"/api/v1/{EntityEndpoint}/patronage", entity);

            var result = await response.Content.ReadFromJsonAsync<ApiResponse<ListResultDto<PatronageTransactionDto>>>();

            if (result != null && result.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(result);
            }

            return result?.Data;
        }


        public async Task<ListResultDto<TransactionOutDto>> CreateTaxBillPaymentTransactionAsync(TaxBillTransactionDto entity)
        {
            var response = await HttpClient.PostAsJsonAsync($"/api/v1/{EntityEndpoint}/post/tax-bill-payment", entity);

            var result = await response.Content.ReadFromJsonAsync<ApiResponse<ListResultDto<TransactionOutDto>>>();

            if (result != null && result.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(result);
            }

            return result?.Data;
        }

        public async Task<ListResultDto<TransactionOutDto>> UpdateTaxBillPaymentTransactionAsync(TaxBillTransactionDto entity)
        {
            var response = await HttpClient.PutAsJsonAsync($"/api/v1/{EntityEndpoint}/tax-bill-payment", entity);

            var result = await response.Content.ReadFromJsonAsync<ApiResponse<ListResultDto<TransactionOutDto>>>();

            if (result != null && result.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(result);
            }

            return result?.Data;
        }

        public async Task<ListResultDto<TransactionOutDto>> CreateGrainSaleSettlementTransactionAsync(SettlementTransactionDto entity)
        {
            // Settlement calls go to a separate fixed settlement route rather than under
            // EntityEndpoint.
            var response = await HttpClient.PostAsJsonAsync($"/api/v1/settlement/create", entity);

            var result = await response.Content.ReadFromJsonAsync<ApiResponse<ListResultDto<TransactionOutDto>>>();

            if (result != null && result.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(result);
            }

            return result?.Data;
        }

        public async Task<ListResultDto<TransactionOutDto>> UpdateGrainSaleSettlementTransactionAsync(SettlementTransactionDto entity)
        {
            var response = await HttpClient.PutAsJsonAsync($"/api/v1/settlement/update", entity);

            var result = await response.Content.ReadFromJsonAsync<ApiResponse<ListResultDto<TransactionOutDto>>>();

            if (result != null && result.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(result);
            }

            return result?.Data;
        }

        /// <summary>
        /// Creates a Money Market Interest Transaction.
        /// </summary>
        /// <param name="entity">An object containing necessary info to create a Interest Transaction.</param>
        public async Task<ListResultDto<TransactionOutDto>> CreateMoneyMarketInterestTransactionAsync(MoneyMarketInterestTransactionDto entity)
        {
            // Replies are handled the same way as the other create calls: a failure Code is
            // reported and whatever Data was parsed is returned.
            var response = await HttpClient.PostAsJsonAsync($"/api/v1/{EntityEndpoint}/post/money-market-interest", entity);

            var result = await response.Content.ReadFromJsonAsync<ApiResponse<ListResultDto<TransactionOutDto>>>();

            if (result != null && result.Code != ApiResponseCode.Success)
            {
                ErrorHandler?.ProcessApiError(result);
            }

            return result?.Data;
        }

        /// <summary>
        /// Three checks run in order and each one can veto editing: the reversal flag id must be 1,
        /// and the operation type must be neither MoneyMarketInterest nor id 2. ReversalFlag is
        /// dereferenced directly, so it must be non-null. For example, ReversalFlag.Id 2 returns
        /// false before the operation type is looked at.
        /// </summary>
        public bool CanEditTransaction(TransactionOutDto dto)
        {
            if (dto.ReversalFlag.Id != 1) return false;

            if (dto.OperationTypeId == (int)OperationTypeCode.MoneyMarketInterest)
            {
                return false;
            }


            if(dto.OperationTypeId == 2)
            {

                return false;
            }

            return true;
        }

        public bool CanReverseTransaction(TransactionOutDto dto)
        {
            // TransactionStatus and OperationType are read with null-conditionals and may be null,
            // but ReversalFlag may not.
            return CanReverseTransaction(dto.TransactionStatus?.Id, dto.OperationType?.Id, dto.ReversalFlag.Id);
        }

        public bool? GetStatementFlag(TransactionOutDto dto)
        {
            // StatementFlag is exposed only for status id 1. A null TransactionStatus compares as
            // not equal to 1, so it also yields null.
            return dto.TransactionStatus?.Id != 1 ? null : dto.StatementFlag;
        }

        public bool CanReverseTransaction(int? transactionStatusId, int? operationTypeId, int reversalFlagId)
        {
            // A null status id makes the null-conditional Equals produce null, which fails the "==
            // true" test. So (1, x, 1) gives true, while (null, x, 1) and (1, x, 2) give false.
            return transactionStatusId?.Equals(1) == true && reversalFlagId == 1;
        }
    }
}
