/*
 * Holds the rows and visibility state for a money market interest details dialog and serves those
 * rows to a Telerik grid. Close and OnVisibleChanged both set IsVisible and then invoke
 * StateHasChanged, so that callback must be assigned before either is called.
 */
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.Shared.Dtos.AccountDtos;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels
{
    /// <summary>
    /// One display row: the interest columns are preformatted strings, while CheckAmount stays
    /// numeric.
    /// </summary>
    public class MoneyMarketInterestDetailItemViewModel
    {
        public string Account { get; set; }
        public string EstimatedInterest { get; set; }
        public string ActualInterest { get; set; }
        public string Difference { get; set; }
        public decimal CheckAmount { get; set; }
    }

    public class MoneyMarketInterestDetailsViewModel
    {
        public string Title { get; set; }
        public bool IsVisible { get; set; }
        public Action StateHasChanged { get; set; }
        public ICollection<MoneyMarketInterestDetailItemViewModel> Items { get; set; }
        public NorroLin<MoneyMarketInterestDetailItemViewModel> Grid { get; set; }
        public string DateRangeLabel { get; set; }

        public MoneyMarketInterestDetailsViewModel()
        {
            Items = new List<MoneyMarketInterestDetailItemViewModel>();
        }

        public void Close()
        {
            OnVisibleChanged(false);
        }

        public void OnVisibleChanged(bool isVisible)
        {
            IsVisible = isVisible;
            StateHasChanged();
        }

        /// <summary>
        /// Returns every item at once and sets Total to the item count, ignoring any paging or
        /// sorting in args. An empty list yields zero rows.
        /// </summary>
        public async Task ReadItemsAsync(GridReadEventArgs args)
        {
            args.Data = Items;
            args.Total = Items.Count;

            await Task.CompletedTask;
        }
    }
}
