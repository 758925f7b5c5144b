/*
 * Represents a check, either built from a transaction by the copying constructor or created
 * without one, and links it to an account, farm, vendor, transaction type, taxable acreage and GL
 * account. The copying constructor fills the check from the transaction and puts it in the request
 * status. IsRequest and IsManual read that state back. For the audit log the class reports a fixed
 * name plus its account and farm ids, and the shared property extension builds the details.
 */
using LorvoVel.Domain.Entities.Accounts;
using LorvoVel.Domain.Entities.Base;
using LorvoVel.Domain.Entities.Farms;
using LorvoVel.Domain.Entities.GLAccounts;
using LorvoVel.Domain.Entities.Lookups;
using LorvoVel.Domain.Entities.NamedParties;
using LorvoVel.Domain.Entities.TaxableAcreages;
using LorvoVel.Shared.Extensions;

namespace LorvoVel.Domain.Entities.Transactions;

public class Check : EntityBase, IHasAccountEntity, IHasFarmEntity, IAuditableEntity
{
    public Check()
    {

    }

    /// <summary>
    /// Copies the transaction's keys, dates, amount and text into a new check. PostDate and
    /// VendorId are read with .Value, so a transaction that has no post date or no vendor throws
    /// InvalidOperationException here. CheckNumber, CheckBatch, Date, PostWritten and DateCleared
    /// keep their default values.
    /// </summary>
    public Check(Transaction transaction)
    {
        DepartmentId = transaction.DepartmentId;
        TransactionId = transaction.Id;
        AccountId = transaction.AccountId;
        FarmId = transaction.FarmId;
        TransactionTypeId = transaction.TransactionTypeId;
        TaxableAcreageId = transaction.TaxableAcreageId;
        GLAccountId = transaction.GLAccountId;
        EffectiveDate = transaction.EffectiveDate;
        PostDate = transaction.PostDate.Value;
        Amount = transaction.Amount;
        Description = transaction.Description;
        BulkPost = transaction.BulkPost;
        TransactionSequence = transaction.Sequence;
        // Every check built this way starts as a request, so IsRequest stays true until
        // CheckStatusId changes.
        CheckStatusId = CheckStatus.Request.Id;
        VendorId = transaction.VendorId.Value;
        InvoiceNumber = transaction.InvoiceNumber;
        // The user who last modified the transaction is recorded as the user of the check.
        UserId = transaction.LastModifiedByUser;
    }

    public int? DepartmentId { get; set; }
    public int? TransactionId { get; set; }
    public Transaction Transaction { get; set; }

    public int? UserId { get; set; }

    public int? AccountId { get; set; }
    public Account Account { get; set; }

    public int? FarmId { get; set; }
    public Farm Farm { get; set; }

    public int VendorId { get; set; }
    public NamedParty Vendor { get; set; }

    public int? TransactionTypeId { get; set; }
    public TransactionType TransactionType { get; set; }

    public int? TaxableAcreageId { get; set; }
    public TaxableAcreage TaxableAcreage { get; set; }

    public int? GLAccountId { get; set; }
    public GLAccount GLAccount { get; set; }

    public int? TransactionSequence { get; set; }
    public DateTime? EffectiveDate { get; set; }
    public DateTime PostDate { get; set; }
    public DateTime? Date { get; set; }
    public decimal Amount { get; set; }
    public string Description { get; set; }
    public bool BulkPost { get; set; }
    public int? CheckNumber { get; set; }
    public int CheckBatch { get; set; }
    public int CheckStatusId { get; set; }
    public CheckStatus CheckStatus { get; set; }
    public DateTime? PostWritten { get; set; }
    public DateTime? DateCleared { get; set; }

    public bool IsRequest => CheckStatusId == CheckStatus.Request.Id;

    /// <summary>
    /// A check counts as manual when it has no transaction id. The copying constructor sets that
    /// id, so a check built from a transaction becomes manual only if TransactionId is later set to
    /// null.
    /// </summary>
    public bool IsManual => !TransactionId.HasValue;

    public string AccountName { get; set; }
    public string FarmName { get; set; }
    public string InvoiceNumber { get; set; }

    public bool? RealEstate { get; set; }

    #region IAuditableEntity

    string IAuditableEntity.Name => "Check";
    int? IAuditableEntity.AccountId => AccountId;
    int? IAuditableEntity.FarmId => FarmId;

    public ICollection<string> AdditionalTrackedProperties { get; } = null;
    IDictionary<string, object> IAuditableEntity.GetDetails() => this.GetPrimitiveProperties();

    #endregion
}
