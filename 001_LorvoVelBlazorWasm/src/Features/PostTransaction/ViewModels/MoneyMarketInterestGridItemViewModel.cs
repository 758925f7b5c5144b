/*
 * Represents one department's row in a money market interest grid. Setting CheckAmount stores the
 * value, spreads it across the department's AccountInterests, and writes each account's Check and
 * CheckAmount. It then raises OnCheckAmount so the owner can react.
 */
using LorvoVel.Shared.Dtos.MoneyMarketDtos;
using LorvoVel.Shared.Utilities.AccountInterests;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels
{
    public class MoneyMarketInterestGridItemViewModel
    {
        private decimal? _checkAmount;

        public int DepartmentId { get; set; }
        public string DepartmentName { get; set; }
        public decimal EstimatedInterest { get; set; }
        public decimal? ActualInterest { get; set; }
        public decimal? Difference { get; set; }
        public Action OnCheckAmount { get; set; }
        public ICollection<AccountInterestDto> AccountInterests { get; set; }
        public decimal? CheckAmount
        {
            get
            {
                return _checkAmount;
            }
            set
            {
                _checkAmount = value;
                OnCheckAmountUpdated(value);
            }
        }

        public MoneyMarketInterestGridItemViewModel()
        {
            // A no-op default lets the setter invoke OnCheckAmount without a null check.
            OnCheckAmount = () => { };
            AccountInterests = new List<AccountInterestDto>();
        }

        private void OnCheckAmountUpdated(decimal? checkAmount)
        {
            // The spread is skipped when CheckAmount is null or EstimatedInterest is zero. The
            // account rows then keep their earlier Check values, but OnCheckAmount still fires.
            if(checkAmount.HasValue && EstimatedInterest != decimal.Zero)
            {
                var accountInterests = AccountInterests.OrderByDescending(x => x.EstimatedInterest).ToList();
                var accountInterestModels = accountInterests.Select(x => new AccountInterestModel
                {
                    AccountId = x.AccountId,
                    Calculated = x.EstimatedInterest,
                    CalculatedAmount = x.EstimatedInterestAmount
                }).ToList();
                // The models carry each account's estimated share. Their Adjusted and
                // AdjustedAmount values are read back afterwards, matched by AccountId.
                accountInterestModels.SpreadAccountInterests(EstimatedInterest, checkAmount.Value);
                foreach (var accountInterest in accountInterests)
                {
                    // First throws if no model has the AccountId. Rows with duplicate AccountIds
                    // all take the first match's values.
                    accountInterest.Check = accountInterestModels.First(x => x.AccountId == accountInterest.AccountId).Adjusted;
                    accountInterest.CheckAmount = accountInterestModels.First(x => x.AccountId == accountInterest.AccountId).AdjustedAmount;
                }
            }

            OnCheckAmount();
        }
    }
}
