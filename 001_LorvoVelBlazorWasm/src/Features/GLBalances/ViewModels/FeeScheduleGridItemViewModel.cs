/*
 * One row of the fee schedule grid: a GL balance with its GL account and fee rate. A new rate typed
 * into the row is handed to the list view model, which saves it.
 */
using LorvoVel.Shared.Dtos.GLBalanceDtos;

namespace LorvoVel.BlazorWasm.Features.GLBalances.ViewModels;

public class FeeScheduleGridItemViewModel
{
    private readonly Func<FeeScheduleGridItemViewModel, Task> _onEdit;

    public FeeScheduleGridItemViewModel(GLBalanceOutDto dto, Func<FeeScheduleGridItemViewModel, Task> onEdit)
    {
        Dto = dto;
        FeeRate = dto.FeeRate;
        _onEdit = onEdit;
    }

    public GLBalanceOutDto Dto { get; }
    public int? GLAccountNumber => Dto.GLAccount?.Number;
    public string GLAccountName => Dto.GLAccount?.Name;
    public decimal CurrentBalance => Dto.CurrentBalance;
    public decimal FeeRate { get; set; }

    public Task ChangeFeeRateAsync(decimal feeRate)
    {
        FeeRate = feeRate;
        return _onEdit(this);
    }
}
