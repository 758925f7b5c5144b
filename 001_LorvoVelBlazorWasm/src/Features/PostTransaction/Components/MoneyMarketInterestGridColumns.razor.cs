// Parameters of the money market interest grid columns.
using LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels;
using Microsoft.AspNetCore.Components;

namespace LorvoVel.BlazorWasm.Features.PostTransaction.Components;

public partial class MoneyMarketInterestGridColumns
{
    [Parameter] public decimal TotalEstimatedInterest { get; set; }
    [Parameter] public decimal? TotalActualInterest { get; set; }
    [Parameter] public decimal? TotalDifference { get; set; }
    [Parameter] public decimal? TotalCheckAmount { get; set; }

    /// <summary>
    /// Opens the per-account details of a department row.
    /// </summary>
    [Parameter] public Action<MoneyMarketInterestGridItemViewModel> ShowDetails { get; set; }

    /// <summary>
    /// Whether the department check amounts may be changed.
    /// </summary>
    [Parameter] public bool IsEditable { get; set; }
}
