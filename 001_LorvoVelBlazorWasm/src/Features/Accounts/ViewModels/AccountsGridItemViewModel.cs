/*
 * Wraps one AccountOutDto as a grid row, flattening nested and nullable values into
 * ready-to-display properties. The cash properties fall back to 0 when CashBalance or the value is
 * null. Dates use MM/dd/yyyy and the fee uses the currency format, each giving an empty string
 * when absent.
 */
using LorvoVel.Shared.Dtos.AccountDtos;

namespace LorvoVel.BlazorWasm.Features.Accounts.ViewModels;

public class AccountsGridItemViewModel
{
    public AccountsGridItemViewModel(AccountOutDto dto)
    {
        Dto = dto ?? throw new ArgumentNullException(nameof(dto));
    }

    public AccountOutDto Dto { get; }

    public decimal Cash => Dto.CashBalance?.Cash ?? 0;
    public decimal InvestedCash => Dto.CashBalance?.InvestedCash ?? 0;
    public decimal TotalCash => Dto.CashBalance?.TotalCash ?? 0;
    public decimal FutureDated => Dto.CashBalance?.FutureDated ?? 0;

    public string DateOpened => Dto.OpenDate?.ToString("MM/dd/yyyy") ?? string.Empty;
    public string AutoOrManualFee => Dto.IsFeeAutomatic ? "Auto" : "Manual";
    public string DateClosed => Dto.ClosedDate?.ToString("MM/dd/yyyy") ?? string.Empty;
    public string EstimatedAnnualFee => Dto.EstimatedAnnualFee?.ToString("C") ?? string.Empty;
}
