/*
 * Merges cash-management detail rows into one item per security id by adding up debit, credit and
 * yesterday's total. Each merged item then derives its net movement and its running total from
 * those sums.
 */
using LorvoVel.Shared.Dtos.DepartmentBalancing;
using System.Collections.Generic;
using System.Linq;

namespace LorvoVel.BlazorWasm.Features.DivisionBalancing
{
    public class CashManagementDetailItem
    {
        public int SecurityId { get; set; }
        public string SecurityName { get; set; }
        public decimal Debit { get; set; }
        public decimal Credit { get; set; }
        public decimal YesterdayTotal { get; set; }
        public decimal AssetTrialBalance { get; set; } = 0;

        /// <summary>
        /// Net movement is credit minus debit. For example, credit 100 and debit 30 give 70, and a
        /// yesterday total of 50 then makes Current 120.
        /// </summary>
        public decimal Total => Credit - Debit;
        public decimal Current => YesterdayTotal + Total;
    }

    public class CashManagementDetailsViewModel
    {
        public CashManagementDetailsViewModel()
        {
            Details = Enumerable.Empty<CashManagementDetailItem>();
        }

        public CashManagementDetailsViewModel(IEnumerable<CashManagementDetailDto> details)
        {
            // Keyed by SecurityId, so the first row seen for a security supplies its name and
            // later rows only add amounts.
            var dictionary = new Dictionary<int, CashManagementDetailItem>();
                        
            foreach (var detail in details)
            {                
                if (dictionary.ContainsKey(detail.SecurityId))
                {
                    var item = dictionary[detail.SecurityId];
                    item.Debit += detail.Debit;
                    item.Credit += detail.Credit;
                    item.YesterdayTotal += detail.YesterdayTotal;
                    
                }
                else
                {
                    // AssetTrialBalance is not copied from the row, so it stays at its default of
                    // 0.
                    dictionary.Add(detail.SecurityId, new CashManagementDetailItem
                    {
                        SecurityId = detail.SecurityId,
                        SecurityName = detail.SecurityName,
                        Debit = detail.Debit,
                        Credit = detail.Credit,
                        YesterdayTotal = detail.YesterdayTotal,
                    });
                }
            }

            // An empty input leaves Details empty, which matches what the parameterless
            // constructor gives.
            Details = dictionary.Values;
        }

        public IEnumerable<CashManagementDetailItem> Details { get; private set; }
    }
}
