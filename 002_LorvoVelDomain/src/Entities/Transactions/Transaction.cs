/*
 * Represents a ledger transaction and raises domain events for creation, update, posting and
 * reversal through the base entity's DomainEvents list. Reversal clones this row without its id,
 * flips debit and credit, and writes the same reversal flag onto both the original and the clone,
 * so the original must already have a PostDate. UpdateWith copies editable fields after checking
 * that types and sequence match, and raises a posted event whenever the resulting status is
 * posted. IsCheckRequestEligible decides from status, operation type, GL account, vendor or owner,
 * check number and AutoCheck.
 */
using LorvoVel.Domain.Entities.Accounts;
using LorvoVel.Domain.Entities.Base;
using LorvoVel.Domain.Entities.Farms;
using LorvoVel.Domain.Entities.GLAccounts;
using LorvoVel.Domain.Entities.Lookups;
using LorvoVel.Domain.Entities.NamedParties;
using LorvoVel.Domain.Entities.Org;
using LorvoVel.Domain.Entities.Owners;
using LorvoVel.Domain.Entities.Securities;
using LorvoVel.Domain.Entities.TaxableAcreages;
using LorvoVel.Domain.Events;
using LorvoVel.Domain.Events.Transactions;
using LorvoVel.Domain.Exceptions;
using LorvoVel.Shared.Extensions;

namespace LorvoVel.Domain.Entities.Transactions;

public class Transaction : DepartmentEntityBase, IHasAccountEntity, IHasFarmEntity, IAuditableEntity
{
	public ICollection<string>? AdditionalTrackedProperties { get; } = null!;

	public Transaction()
	{
		// Flag id 1 means not reversed; IsReversed treats any other id as reversed.
		ReversalFlagId = 1;
	}

	public int Sequence { get; set; }

	public int OperationTypeId { get; set; }

	public OperationType? OperationType { get; set; }

	public int TransactionTypeId { get; set; }

	public TransactionType? TransactionType { get; set; }

	public int? TransactionStatusId { get; set; }

	public TransactionStatus? TransactionStatus { get; set; }

	public int? TransactionSubTypeId { get; set; }

	public TransactionSubType? TransactionSubType { get; set; }

	public int ReversalFlagId { get; private set; }

	public ReversalFlag? ReversalFlag { get; private set; }

	public DateTime EffectiveDate { get; set; }

	public DateTime? PostDate { get; set; }

	public int AccountId { get; set; }

	public Account? Account { get; set; }

	public int? FarmId { get; set; }

	public Farm? Farm { get; set; }

	public decimal Amount { get; set; }

	public bool NonCheckItem { get; set; }

	public int GLAccountId { get; set; }

	public GLAccount? GLAccount { get; set; }

	public int? VendorId { get; set; }

	public NamedParty? Vendor { get; set; }

	public int? SecurityId { get; set; }

	public Security? Security { get; set; }

	public decimal? Units { get; set; }

	public int CheckNumber { get; set; }

	public bool AutoCheck { get; set; }

	public string? InvoiceNumber { get; set; }

	public string? Description { get; set; }

	public bool BulkPost { get; set; }

	public bool SuppressFee { get; set; }

	public int? OwnerId { get; set; }

	public Owner? Owner { get; set; }

	public int? TaxableAcreageId { get; set; }

	public TaxableAcreage? TaxableAcreage { get; set; }

	public int? FeeGlAccountId { get; set; }

	public GLAccount? FeeGlAccount { get; set; }

	public Check? Check { get; set; }

	public int? PostingCodeId { get; set; }

	public PostingCode? PostingCode { get; set; }

	public int? LocationId { get; set; }

	public bool StatementFlag { get; set; }

	public bool IsPosted => TransactionStatusId == TransactionStatus.Posted.Id;

	public bool IsDebit => TransactionTypeId == TransactionType.Debit.Id;

	public bool IsCredit => TransactionTypeId == TransactionType.Credit.Id;

	/// <summary>
	/// Adds the created event first and, for a row that is already posted, a posted event right
	/// after it, so handlers see creation before posting.
	/// </summary>
	public void AddCreatedEvent()
	{
		base.DomainEvents.Add(new TransactionCreatedEvent(this));
		if (IsPosted)
		{
			AddPostedEvent();
		}
	}

	public void AddUpdatedEvent()
	{
		base.DomainEvents.Add(new TransactionUpdatedEvent(this));
	}

	public void AddPostedEvent()
	{
		// Posting always marks the row for statements, even when StatementFlag was false or was
		// just copied as false by UpdateWith.
		StatementFlag = true;
		base.DomainEvents.Add(new TransactionPostedEvent(this));
	}

	public void AddReversedEvent()
	{
		base.DomainEvents.Add(new TransactionReversedEvent(this));
	}

	/// <summary>
	/// Copies this row without its id under a new sequence and effective date, and clears the
	/// deleted mark so the copy is live even when the source was deleted.
	/// </summary>
	public Transaction CreateWith(int sequence, DateTime effectiveDate)
	{
		var result = this.CloneWithoutId<Transaction>();
		result.Sequence = sequence;
		result.EffectiveDate = effectiveDate;
		result.SetDeleted(isDeleted: false);

		return result;
	}

	public Transaction ReverseTransaction(DateOnly postDate)
	{
		// The clone gets the opposite type and the new post date. PostDate.Value on this row is
		// read below, so reversing a row with no PostDate throws.
		var result = (Transaction)Clone(suppressId: true);
		result.SetReversedTransactionType();
		result.PostDate = postDate.ToDateTime();

		var reversalFlag = CalculateReversalFlag(PostDate.Value, result.PostDate.Value); // must happen *before* the set reversal flag method is called

		result.SetReversalFlag(reversalFlag);
		SetReversalFlag(reversalFlag); // the thing that is being reversed also needs the reversal flag

		// The check is on the clone's operation type, and the text names this row's sequence; for
		// example, sequence 42 gives "Reversal of transaction sequence 42".
		result.Description = result.IsAutoFee() ? $"Management Fees Reversal of Transaction Seq {Sequence}" : $"Reversal of transaction sequence {Sequence}";

		return result;
	}

	/// <summary>
	/// Refuses a change of operation or transaction type. An incoming Sequence of 0 is accepted as
	/// unchanged, while any other differing sequence throws.
	/// </summary>
	public void UpdateWith(Transaction transaction)
	{
		if (OperationTypeId != transaction.OperationTypeId || TransactionTypeId != transaction.TransactionTypeId)
		{
			throw new DomainException("Operation and Transaction types must be the same");
		}

		if (transaction.Sequence != 0 && Sequence != transaction.Sequence)
		{
			throw new DomainException("Transaction Sequence Number cannot be changed");
		}

		this.DepartmentId = transaction.DepartmentId;
		this.AccountId = transaction.AccountId;
		this.FarmId = transaction.FarmId;
		this.Amount = transaction.Amount;
		this.EffectiveDate = transaction.EffectiveDate;
		this.NonCheckItem = transaction.NonCheckItem;
		this.VendorId = transaction.VendorId;
		this.GLAccount = transaction.GLAccount;
		this.GLAccountId = transaction.GLAccountId;
		this.SecurityId = transaction.SecurityId;
		this.Units = transaction.Units;
		this.CheckNumber = transaction.CheckNumber;
		this.InvoiceNumber = transaction.InvoiceNumber;
		this.AutoCheck = transaction.AutoCheck;
		this.Description = transaction.Description;
		this.BulkPost = transaction.BulkPost;
		this.SuppressFee = transaction.SuppressFee;
		this.OwnerId = transaction.OwnerId;
		this.TaxableAcreageId = transaction.TaxableAcreageId;
		this.PostingCodeId = transaction.PostingCodeId;
		this.StatementFlag = transaction.StatementFlag;
		this.TransactionStatusId = transaction.TransactionStatusId;
		// IsPosted here already reflects the status copied on the line above. A non-posted result
		// clears PostDate, while a posted one takes the incoming date and raises a posted event on
		// every such call.
		this.PostDate = IsPosted ? transaction.PostDate : null!;
		if (IsPosted)
		{
			AddPostedEvent();
		}
	}

	public void SetReversalFlag(int reversalFlagId)
	{
		ReversalFlagId = reversalFlagId;
	}
	/// <summary>
	/// Both Reversed (2) and ReversedPriorYear (3) count as reversed.
	/// </summary>
	public bool IsReversed() => ReversalFlagId != 1;

	public bool IsAutoFee() => OperationTypeId == OperationType.AutoFee.Id;

	/// <summary>
	/// Compares calendar years only. An original posted in December and reversed the following
	/// January gives 3, while both in the same year gives 2.
	/// </summary>
	private int CalculateReversalFlag(DateTime transactionPostDate, DateTime reversalTransactionPostDate)
	{
		var result = transactionPostDate.Year < reversalTransactionPostDate.Year
			? 3 // ReversalFlag.ReversedPriorYear.Id
			: 2; // ReversalFlag.Reversed.Id;
			
		return result;
	}

	private void SetReversedTransactionType()
	{
		// Swaps type 1 and 2; any other type id becomes 1.
		TransactionTypeId = TransactionTypeId == 1 ? 2 : 1;
	}

	// Eligible checks:
	// 1. Transaction is posted.
	// 2. Operation must be a Debit & Credit or Tax Payment.
	// OR Operation type is owner distribution
	// 3a. If a Credit Type
	// 3a.1. GL Account Number is 10000************ CASH
	// 3b. If a Debit Type
	// 3b.1. Non-Zero Vendor
	// 3b.2. Check Number is Zero
	// 3b.3. Auto Check is False
	// 4. If owner distribution, owner is not null, automatically true for autocheck
	// 5. if tax billing, automatically true for autocheck
	public bool IsCheckRequestEligible()
	{
		// Operatin type check
		var operationCheck = OperationTypeId == OperationType.DebitAndCredit.Id
			|| OperationTypeId == OperationType.TaxBillPayment.Id
			|| OperationTypeId == OperationType.OwnerDistributions.Id;

		// Debit/Credit check - this method is a pass/fail based on a combination of criteria.
		if (IsCredit)
		{
			// A credit needs its GLAccount navigation loaded; if it is null, the check fails
			// whatever GLAccountId holds.
			var glAccountNumberCheck = GLAccount != default && GLAccount.Number == 10000;
			return IsPosted && operationCheck && glAccountNumberCheck; // auto check false will not be an option for owner distributions
		}
		else
		{
			// Every non-credit type takes this branch. Owner distributions test OwnerId instead of
			// VendorId, and both owner distributions and tax bill payments skip the AutoCheck
			// requirement. For example, a posted tax bill payment with a vendor, CheckNumber 0 and
			// AutoCheck false is eligible.
			var vendorIdCheck = VendorId.HasValue;
			var checkNumber = CheckNumber == 0;
			var autoCheck = AutoCheck;

			if (OperationTypeId == OperationType.OwnerDistributions.Id)
			{
				vendorIdCheck = OwnerId.HasValue;
				autoCheck = true;
			}
			if (OperationTypeId == OperationType.TaxBillPayment.Id)
			{
				autoCheck = true;
			}

			return IsPosted && operationCheck && vendorIdCheck && checkNumber && autoCheck;
		}


	}

	string IAuditableEntity.Name => "Transaction";

	int? IAuditableEntity.AccountId => AccountId;

	int? IAuditableEntity.FarmId => FarmId;

	int? IAuditableEntity.GLAccountId => GLAccountId;

	IDictionary<string, object?> IAuditableEntity.GetDetails() => this.GetPrimitiveProperties();
}
