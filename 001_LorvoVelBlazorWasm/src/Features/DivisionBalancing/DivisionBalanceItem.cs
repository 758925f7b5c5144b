/*
 * Holds one division's daily balance row: the entered amounts, the ending cash and fee balances
 * derived from them, and flags for the row's state. Amounts are shown as currency only once the
 * row is submitted.
 */
using System;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.DivisionBalancing
{
    public class DivisionBalanceItem:IDivisionItem
    {
        public int Id { get; set; }
        public int? DepartmentId { get; set; }
        public string Name { get; set; }
        public DateOnly ProcessingDate { get; set; }       
        public decimal PreviousCashBalance { get; set; }
        public decimal CashManagement { get; set; }
        public decimal Deposits { get; set; }
        public decimal ChecksIssued { get; set; }
        public decimal EscrowDeposits { get; set; }
        public decimal EscrowChecksIssued { get; set; }        
        public decimal FeesTakenToday { get; set; }
        public decimal MiscItems { get; set; }
        public decimal PreviousFeeBalance { get; set; }
        public decimal LessFeesTransferred { get; set; }

        /// <summary>
        /// For example, 1000 + 200 + 300 − 150 + 50 − 20 − 10 + 5 gives 1375. Fees taken today
        /// lower cash here and raise the fee balance below.
        /// </summary>
        public decimal EndingCashBalance =>
            PreviousCashBalance + CashManagement + Deposits - ChecksIssued + EscrowDeposits - EscrowChecksIssued - FeesTakenToday + MiscItems;

        /// <summary>
        /// For example, a previous fee balance of 40, plus 10 taken today, less 25 transferred,
        /// gives 25.
        /// </summary>
        public decimal EndingFeeBalance =>
            PreviousFeeBalance + FeesTakenToday - LessFeesTransferred;

        public bool IsManuallyCreated { get; set; }
        /// <summary>
        /// An Id of zero is what marks a row as new.
        /// </summary>
        public bool IsNew => Id == 0;
        public bool IsDeleted { get; set; }
        public bool IsSubmitted { get; set; }
        public bool IsConfirmed { get; set; }

        /// <summary>
        /// "C" formats with the current culture's currency, and an unsubmitted row shows "-" for
        /// every amount.
        /// </summary>
        public string Format(decimal val) => (IsSubmitted ? val.ToString("C") : "-");
    }
}
