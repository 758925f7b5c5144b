/*
 * Base view model for the modals that add, edit or view a transaction. Derived classes supply
 * SaveAsync, Reset and OperationTypeId, and may override the Refresh, account-change and
 * posting-code-value hooks. The base runs form validation, shows the loader around saves, then
 * either closes through OnClose or resets for another entry. Setting EffectiveDate derives
 * TransactionStatusId from CurrentProcessingDate, so the processing date must be set first.
 * Reversal builds a ReverseTransactionViewModel whose callbacks hide its modal and, on success,
 * notify TransactionsMediator.
 */
using LorvoVel.BlazorWasm.Features.Transactions.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.DepartmentBalancing;
using LorvoVel.Shared.Dtos.TransactionDtos;
using LorvoVel.Shared.Utilities;
using Microsoft.AspNetCore.Components.Forms;

namespace LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels;

public abstract class TransactionAddViewModelBase
{
	protected int _accountId;
	protected DateTime _effectiveDate;
	protected int? TransactionSequenceNumber;
	
	protected readonly Services.TransactionsService PostTransactionService;
	protected TransactionsMediator TransactionsMediator;

	protected DateTime? _postDate;
	protected int? _postingCodeId;
	protected int? _transactionStatusId;
	protected ILoaderAccessor LoaderAccessor;
	protected IErrorHandlerAccessor _errorHandlerAccessor;
	public readonly JSHelper JSHelper;
	private bool _reversed;
	
	public IPostTransactionAddViewModel PostTransactionAddViewModel { get; }
	
	public EditContext EditContext { get; protected set; }
			
	public Action StateHasChanged { get; set; }

	public Action OnClose { get; set; }

	public bool Editable => Mode != Shared.ModalMode.View;
	public bool IsNew => Mode == Shared.ModalMode.Add;
	public Shared.ModalMode Mode { get; set; }
	public decimal Amount { get; set; }
	public string? Description { get; set; }
	public DateTime CurrentProcessingDate { get; set; }
	public int? TaxYearEndMonth { get; set; }
	public IDictionary<int, DepartmentBalancingStatusDto>? DepartmentBalancingStatuses { get; set; }
	public int? PostingCodeId
	{
		get => _postingCodeId;
		set
		{
			// Only a previously set code is cleared this way, and clearing also drops the
			// Description derived from it.
			if (!value.HasValue && _postingCodeId != null)
			{
				_postingCodeId = null;
				Description = null;
				return;
			}
			
			// An id missing from PostingCodes is still stored, but the current Description is
			// kept.
			var pc = PostingCodes.FirstOrDefault(c => c.Id == value);
			
			if (pc is not null)
			{
				var description = PostingCodeDescriptionHelper.GetDescription(pc.Description, GetPostingCodeValues());
				Description = description;
			}
				
			_postingCodeId = value;
		}
	}
		

	public int? TransactionStatusId
	{
		get => _transactionStatusId;
		set => _transactionStatusId = value;
	}

	public int ReversalFlagId { get; set; }

	public bool IsPosted => TransactionStatusId == (int)TransactionStatusEnum.PostedTransaction;
	
	public DateTime? PostDate
	{
		get => _postDate;
		set => _postDate = value;
	}

	public DateTime EffectiveDate
	{
		get => _effectiveDate;
		set
		{
			_effectiveDate = value;
			// An effective date on or before the processing date gives Posted; one day later gives
			// Pending. The comparison uses calendar dates only.
			TransactionStatusId = EffectiveDate.Date <= CurrentProcessingDate.Date
				? (int)TransactionStatusEnum.PostedTransaction
				: (int)TransactionStatusEnum.PendingTransaction;
		}
	}
	
	public int AccountId
	{
		get => _accountId;
		set
		{
			// Assigning the same account again does not rerun the change hooks.
			if (_accountId == value)
			{
				return;
			}

			_accountId = value;
			OnAccountChanged();
			// The synchronous hook runs first. The async hook is started on the thread pool
			// without being awaited, so the setter returns before it finishes.
			_ = Task.Run(OnAccountChangedAsync);
		}
	}
	
	public bool IsCheckPrinted { get; protected set; }
	public abstract int OperationTypeId { get; }
	public IEnumerable<PostingCodeDto> PostingCodes { get; protected set; } = Enumerable.Empty<PostingCodeDto>();

	public abstract Task<bool> SaveAsync();

	public abstract void Reset();

	// ReSharper disable once ConvertToPrimaryConstructor
	protected TransactionAddViewModelBase(
		IPostTransactionAddViewModel postTransactionAddViewModel,
		Services.TransactionsService postTransactionService,
		TransactionsMediator transactionsMediator,
		JSHelper JSHelper,
		ILoaderAccessor loaderAccessor
	)
	{
		PostTransactionAddViewModel = postTransactionAddViewModel;
		PostTransactionService = postTransactionService;
		TransactionsMediator = transactionsMediator;
		// The context wraps this view model, so validation covers its own properties.
		// RefreshContext swaps in a new one.
		EditContext = new EditContext(this);

		// A no-op default lets OnReverseTransactionModalVisibleChanged run before a component
		// assigns its own callback.
		StateHasChanged = () => {
		};

		this.JSHelper = JSHelper;
		LoaderAccessor = loaderAccessor;
	}

	public void RefreshContext()
	{
		EditContext = new EditContext(this);
	}

	public virtual async Task PostPending()
	{
		// Requires TransactionSequenceNumber; the cast throws InvalidOperationException when it is
		// null. The mediator is notified and the modal closed only when the service reports
		// success.
		var response = await PostTransactionService.PostTransaction((int)TransactionSequenceNumber!);
		if (response)
		{
			TransactionsMediator.NotifyStateChanged();
			OnClose();
		}
	}

	public async Task SaveAndCloseAsync()
	{
		if (EditContext.Validate())
		{
			LoaderAccessor.Loader.Show("");
			try
			{
				// Closes only when SaveAsync returns true; the finally hides the loader even if
				// saving throws.
				if (await SaveAsync())
				{
					OnClose();
				}
			}
			finally
			{
				LoaderAccessor.Loader.Hide();
			}
		}
	}

	public async Task PostAndAnotherAsync()
	{
		if (EditContext.Validate())
		{
			LoaderAccessor.Loader.Show("");
			try
			{
				if (await SaveAsync())
				{
					// Reset followed by Refresh keeps the modal open for the next entry.
					Reset();
					await Refresh();
				}
			}
			finally
			{
				LoaderAccessor.Loader.Hide();
			}
		}
	}

	public virtual async Task Refresh()
	{
		await Task.CompletedTask; 
	}

	public void Cancel()
	{	
		OnClose();
	}

	public virtual void OnAccountChanged()
	{ }
	
	public virtual async Task OnAccountChangedAsync()
	{
		await Task.CompletedTask;
	}

	public virtual bool IsEditableProperty(string propertyName)
	{
		if (Mode == Shared.ModalMode.Edit)
		{
			if (IsPostedLastFiscalYear())
			{
				return false;
			}
			if (propertyName == nameof(OperationTypeId))
			{
				return false;
			}
			else
			{
				// With the check unprinted and no date roll, every property except OperationTypeId
				// is editable. Otherwise only Description and PostingCodeId are.
				return (!IsCheckPrinted && !IsAfterDateRoll()) || (propertyName == nameof(Description) || propertyName == nameof(PostingCodeId));
			}
		}						
		
		// View mode always yields false and Add mode true.
		return Mode == Shared.ModalMode.Add;
	}
	
	public void SetCheckStatus(TransactionBaseDto transaction)
	{
		// A manual check with a nonzero number counts as printed; otherwise only a CheckStatusId
		// of 2 does.
		if (!transaction.AutoCheck && transaction.CheckNumber != 0)
		{
			IsCheckPrinted = true;
		}
		else
		{
			IsCheckPrinted = transaction.CheckStatusId == 2;
		}
	}
	
	protected bool IsAfterDateRoll()
	{
		if (PostDate.HasValue)
		{
			// True when the processing date has moved past the post date. A transaction with no
			// post date never counts.
			return PostDate.Value.Date < CurrentProcessingDate.Date;
		}
		else
		{
			return false;
		}
	}

	protected bool IsPostedLastFiscalYear()
	{
		var currentProcessingDate = DateOnly.FromDateTime(CurrentProcessingDate);
		var yearEndMonth = TaxYearEndMonth ?? 12;
		// For example, with year-end month 6, an effective date in August of year Y falls in
		// fiscal year Y+1, ending on June 30 of Y+1. A March date ends on June 30 of Y. A null
		// month defaults to December, so the fiscal year matches the calendar year.
		var fiscalYear = EffectiveDate.Month <= yearEndMonth ? EffectiveDate.Year : EffectiveDate.Year + 1;
		var fiscalYearEndDate = new DateOnly(fiscalYear, yearEndMonth, DateTime.DaysInMonth(fiscalYear, yearEndMonth));
		
		return currentProcessingDate > fiscalYearEndDate;
	}
		
	protected virtual PostingCodeDescriptionValues GetPostingCodeValues()
	{
		return new();
	}
	
	/// <summary>
	/// _reversed latches after a successful reversal, keeping the action disabled even if the
	/// status fields are not reloaded.
	/// </summary>
	public bool ReverseTransactionIsEnabled =>
		!_reversed 
		&& PostTransactionService.CanReverseTransaction(TransactionStatusId, OperationTypeId, ReversalFlagId);
	
	public async Task ReverseTransaction()
	{
		// A missing sequence number is passed as 0. The first callback only hides the modal, while
		// the second marks the transaction reversed and refreshes listeners first.
		ReverseTransactionModel = new(OperationTypeId, TransactionSequenceNumber ?? 0, PostTransactionService,
			() => {
				OnReverseTransactionModalVisibleChanged(false);
			},	
			() => {
				_reversed = true;
				TransactionsMediator.NotifyStateChanged();
				OnReverseTransactionModalVisibleChanged(false);
			}, LoaderAccessor, _errorHandlerAccessor
		);
		IsReverseTransactionModalVisible = true;
	}	
	
	public bool IsReverseTransactionModalVisible { get; private set; }
	public ReverseTransactionViewModel ReverseTransactionModel { get; private set; }

	public void OnReverseTransactionModalVisibleChanged(bool isVisible)
	{
		IsReverseTransactionModalVisible = isVisible;
		// Re-renders through the component-supplied callback so the modal's visibility takes
		// effect.
		StateHasChanged();
	}		
}
