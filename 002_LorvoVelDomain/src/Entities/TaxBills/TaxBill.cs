/*
 * Holds one tax bill for a taxable acreage, with its amounts, due and paid dates and status.
 * Revert undoes a recorded payment, and the audit members take the account and farm from the
 * linked acreage.
 */
using System;
using System.Collections.Generic;
using LorvoVel.Domain.Entities.Base;
using LorvoVel.Domain.Entities.Org;
using LorvoVel.Domain.Entities.TaxableAcreages;
using LorvoVel.Shared.Extensions;

namespace LorvoVel.Domain.Entities.TaxBills
{
    public class TaxBill : DepartmentEntityBase, IAuditableEntity
    {
        public decimal AmountDue { get; set; }
        public decimal AssessedValue { get; set; }
        public int? CheckNumber { get; set; }
        public DateTime DateDue { get; set; }
        public DateTime? DatePaid { get; set; }
        public int TaxableAcreageId { get; set; }
        public TaxableAcreage TaxableAcreage { get; set; }
        public short TaxYear { get; set; }
        public int? TransactionSequenceNumber { get; set; }
        public int TaxBillStatusId { get; set; }
        public TaxBillStatus TaxBillStatus { get; set; }

        /// <summary>
        /// Always null, so no extra property names are supplied.
        /// </summary>
        public ICollection<string> AdditionalTrackedProperties { get; } = null;

        /// <summary>
        /// Undoes a payment by clearing the transaction number and paid date and setting the status
        /// back to Unpaid; AmountDue and CheckNumber are left as they are.
        /// </summary>
        public void Revert()
        {
            TransactionSequenceNumber = null;
            DatePaid = null;
            TaxBillStatus = TaxBillStatus.Unpaid;
        }

        #region IAuditableEntity
        string IAuditableEntity.Name => "TaxBill";
        /// <summary>
        /// TaxableAcreage must be loaded when these are read, since both lines dereference it
        /// without a null check.
        /// </summary>
        int? IAuditableEntity.AccountId => TaxableAcreage.AccountId;
        int? IAuditableEntity.FarmId => TaxableAcreage.FarmId;
        int? IAuditableEntity.GLAccountId => null;
        IDictionary<string, object> IAuditableEntity.GetDetails() => this.GetPrimitiveProperties();
        #endregion IAuditableEntity
    }
}
