/*
 * Wraps one transaction row for the grid. It precomputes the vendor, tooltip and GL account
 * display strings from the DTO and exposes a delete call through the shared service.
 */
using LorvoVel.Shared.Dtos.TransactionDtos;
using LorvoVel.Shared.Utilities;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.ValueObjects;

namespace LorvoVel.BlazorWasm.Features.Transactions.ViewModels;

public class TransactionItemViewModel
{
    private readonly TransactionsService _transactionsService;

    public TransactionOutDto Dto { get; }

    public TransactionItemViewModel(
        TransactionOutDto dto,
        TransactionsService transactionsService)
    {
        Dto = dto;
        _transactionsService = transactionsService;
        Vendor = dto.Vendor == null
            ? null
            : new PartyName(dto.Vendor.FirstName, dto.Vendor.LastName, dto.Vendor.OrgName).OrganizationOrNameWithComma;
        // The tooltip falls back to "Vendor" when there is no vendor or when its address formats
        // to an empty string.
        VendorToolTip = dto.Vendor == null
            ? "Vendor"
            : string.IsNullOrEmpty(new Address(dto.Vendor.Address).ToString())
                ? "Vendor"
                : new Address(dto.Vendor.Address).ToString();
        // With GL number 1000 and name Cash this gives "1000 Cash"; without a number only the name
        // remains, and with no GL account the result is empty.
        var glNumberPrefix = Dto.GLAccount is null || !Dto.GLAccount.Number.HasValue
            ? string.Empty
            : $"{Dto.GLAccount.Number} ";
        GlAccount = $"{glNumberPrefix}{Dto.GLAccount?.Name}";
    }

    public DateTime EffectiveDate => Dto.EffectiveDate;
    public string? PostDate => Dto.PostDate?.ToString("MM/dd/yyyy");
    public string? Vendor { get; }
    public string VendorToolTip { get; set; }
    public string GlAccount { get; }
    public string AccountReviewUrl
    {
        get
        {
            var callbackUrl = "/transactions";
            // Points the review page back at the transactions list through the callbackUrl query
            // value.
            return $"account/{Dto.Account.Id}/edit/review?callbackUrl={callbackUrl}";
        }
    }


    public async Task<bool> DeleteTransaction()
    {
        return await _transactionsService.DeleteAsync(Dto.Id);
    }

    public string EffectiveDateString => EffectiveDate.ToString("MM/dd/yyyy");
}
