/*
 * Supplies grid columns for grain settlement items and marks the cells of items without a location
 * as disabled.
 */
using LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.PostTransaction.Components;

public partial class GrainSaleSettlementStep1GridColumns
{
    [Parameter] public GrainSaleSettlementTransactionViewModel ViewModel { get; set; }

    private void OnCellRenderHandler(GridCellRenderEventArgs args)
    {
        var item = args.Item as GrainSaleSettlementItemViewModel;
        
        // Rows are expected to be GrainSaleSettlementItemViewModel instances, and cells of items
        // with a location keep the grid's default class.
        if (item.HasLocation == false)
        {
            args.Class = "k-disabled";
        } 
    }
}
