/*
 * Drives the form for adding or editing a tickler, keeping a TicklerUpdateDto in step with the
 * user's choices. Property setters for tickler type, account, term frequency, farm and posting
 * code write to the DTO and then recompute the values that depend on them: the allowed
 * frequencies, the renewal-term choices, the external recipients and the pending-transaction
 * description. OnLoadAsync must run before these setters are used, because it supplies the view
 * that they refresh and validate against. Saving either updates or creates the DTO, then refreshes
 * the parent list and either closes the form or resets it for another entry.
 */
using LorvoVel.BlazorWasm.Features.Ticklers.Services;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.FarmOperators;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AutocompleteDtos;
using LorvoVel.Shared.Dtos.Tickler;
using LorvoVel.Shared.Dtos.TransactionDtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Dtos.UserGroup;
using LorvoVel.Shared.Extensions;
using LorvoVel.Shared.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LorvoVel.BlazorWasm.Features.Ticklers.ViewModels
{
    public class TicklerCreateOrEditViewModel
    {
        private readonly TicklersService _ticklersService;
        private readonly AccountService _accountService;
        private readonly GLAccountService _glAccountService;
        private readonly FarmService _farmService;
        private readonly NamedPartyService _namedPartyService;
        /// <summary>
        /// Left unset by the constructor; OnLoadAsync assigns it, and every later call to
        /// UpdateView, Validate or CreateNewValidationContext goes through it.
        /// </summary>
        private IEditableView<TicklerCreateOrEditViewModel> _editableView;
        private readonly IParentListView _parentListView;
        private readonly IParentListViewModel _parentListViewModel;
        private readonly SecurityService _securityService;
        private readonly GLBalanceService _glBalanceService;
        /// <summary>
        /// When set, the tickler is bound to this account, both at construction and after each
        /// reset.
        /// </summary>
        private readonly int? _wizardModeAccountId;
        private readonly ILoaderAccessor _loaderAccessor;

        /// <summary>
        /// ResetAsync replaces this with a fresh DTO, so other code should read it through this
        /// property rather than keep a copy.
        /// </summary>
        public TicklerUpdateDto Dto { get; private set; }
        public IEnumerable<UserOutDto> Recipients { get; }
        public IEnumerable<UserGroupDto> RecipientGroups { get; }
        public IEnumerable<LookupDto> ReportTypes { get; }
        public IEnumerable<AutocompleteItemDto> ExternalRecipients { get; private set; }
        public IEnumerable<LookupDto> TermFrequencies { get; }
        /// <summary>
        /// The subset of TermFrequencies offered for the current tickler type, recomputed by
        /// OnSetTicklerTypeId.
        /// </summary>
        public IEnumerable<LookupDto> AvailableTermFrequencies { get; private set; }
        public IEnumerable<LookupDto> TicklerTypes { get; }
        public IEnumerable<PostingCodeDto> PostingCodes { get; }
         /// <summary>
         /// The new effective date in ResetAsync is the day after this date.
         /// </summary>
         public DateTime CurrentProcessingDate { get; set; }
        /// <summary>
        /// Stays empty until a Weekly, FiscalYear or Monthly frequency is applied by
        /// SetFrequencyTerm.
        /// </summary>
        public List<int> RenewalTerms { get; private set; } = new();

        public bool IsWizardMode => _wizardModeAccountId.HasValue;

        public TicklerCreateOrEditViewModel(
            TicklerUpdateDto dto,
            TicklersService ticklersService,
            AccountService accountService,
            GLAccountService glAccountService,
            FarmService farmService,
            IEnumerable<UserOutDto> recipients,
            IEnumerable<UserGroupDto> recipientGroups,
            IEnumerable<LookupDto> reportTypes,
            IEnumerable<LookupDto> termFrequencies,
            IEnumerable<LookupDto> ticklerTypes,
            NamedPartyService namedPartyService,
            IParentListView parentListView,
            IParentListViewModel parentListViewModel,
            SecurityService securityService,
            GLBalanceService glBalanceService,
            int? wizardModeAccountId,
            IEnumerable<PostingCodeDto> postingCodes,
            ILoaderAccessor loaderAccessor)
        {
            Dto = dto;
            _ticklersService = ticklersService;
            _accountService = accountService;
            _glAccountService = glAccountService;
            _farmService = farmService;
            _namedPartyService = namedPartyService;
            _parentListView = parentListView;
            _parentListViewModel = parentListViewModel;
            _securityService = securityService;
            _glBalanceService = glBalanceService;
            _wizardModeAccountId = wizardModeAccountId;
            Recipients = recipients;
            RecipientGroups = recipientGroups;
            ReportTypes = reportTypes;
            TermFrequencies = termFrequencies;
            TicklerTypes = ticklerTypes;
            PostingCodes = postingCodes;
            _loaderAccessor = loaderAccessor;

            // Applies the wizard account and the frequency filter for the DTO's type, then builds
            // the transaction view model around the DTO's pending transaction.
            SetAccountIfWizardMode();
            OnSetTicklerTypeId();
            TransactionViewModel = CreateTransactionViewModel(dto.PendingTransactionDto);
        }

        public bool IsEdit => Dto.Id != 0;
        public bool IsAdd => !IsEdit;

        public bool InternalRecipientIsEnabled => Dto.TicklerTypeId == (int)TicklerType.Internal;
        /// <summary>
        /// External recipients can be picked only when an account is chosen, since that account's
        /// owners and interested parties supply the list.
        /// </summary>
        public bool ExternalRecipientsIsEnabled => AccountId != 0 && Dto.TicklerTypeId == (int)TicklerType.External;
        public string WindowTitle => IsEdit ? "Edit Tickler" : "Add Tickler";
        private bool IsPendingTransactionType => Dto.TicklerTypeId == (int)TicklerType.PendingTransaction;
        public TicklerPendingTransactionViewModel TransactionViewModel { get; private set; }

        public bool TicklerTypeIsSelected => TicklerTypeId != 0;

        /// <summary>
        /// The setter returns early when the value is unchanged, so the frequency list is
        /// recomputed only on a real change.
        /// </summary>
        public int TicklerTypeId
        {
            get => Dto.TicklerTypeId;
            set
            {
                if (Dto.TicklerTypeId == value)
                    return;

                Dto.TicklerTypeId = value;
                OnSetTicklerTypeId();
            }
        }

        /// <summary>
        /// A real change reloads the account-dependent data through OnSetAccount.
        /// </summary>
        public int AccountId
        {
            get => Dto.AccountId;
            set
            {
                if (Dto.AccountId == value)
                    return;

                Dto.AccountId = value;
                OnSetAccount();
            }
        }

        public DateTime EffectiveDate
        {
            get => Dto.EffectiveDate;
            // Drops the time of day before converting, so that only the calendar date is stored.
            set => Dto.EffectiveDate = value.Date.ToUtcDate();
        }

        public int TermFrequencyId
        {
            get => Dto.TermFrequencyId;
            // A real change clears the chosen renewal term and rebuilds the renewal-term choices.
            set
            {
                if (Dto.TermFrequencyId == value)
                    return;

                Dto.TermFrequencyId = value;
                SetFrequencyTerm();
            }
        }

        public int? FarmId
        {
            get => Dto.FarmId;
            set
            {
                if (Dto.FarmId == value)
                    return;

                Dto.FarmId = value;
                // Mirrors the farm onto the pending transaction so the two DTOs stay in sync.
                Dto.PendingTransactionDto.FarmId = value;
            }
        }

        public int? PostingCodeId {
	        get => Dto.PendingTransactionDto?.PostingCodeId;
	        set
	        {
		        // Clearing a posting code that was set also clears the description derived from
		        // it.
		        if (value == null && Dto.PendingTransactionDto.PostingCodeId != null)
		        {
			        Dto.PendingTransactionDto.Description = null;
			        Dto.PendingTransactionDto.PostingCodeId = null;
			        return;
		        }

		        // An id that matches no posting code, including null when none was set, leaves the
		        // DTO unchanged.
		        var postingCode = PostingCodes.FirstOrDefault(c => c.Id == value);
		        if (postingCode != null)
		        {
			        var effectiveDate = Dto.EffectiveDate;

			        // Fills the posting code's description template from the effective date, using
			        // its year and its month and year.
			        var description = PostingCodeDescriptionHelper.GetDescription(
				        postingCode.Description,
				        new PostingCodeDescriptionValues
				        {
					        Year = effectiveDate.Year,
					        MonthYear = effectiveDate
				        });

			        Dto.PendingTransactionDto.Description = description;
			        Dto.PendingTransactionDto.PostingCodeId = postingCode.Id;
		        }
	        }
        }

        /// <summary>
        /// Renewal terms make no sense for a one-time tickler, so they are offered only when a type
        /// is selected and the frequency is not OneTime.
        /// </summary>
        public bool RenewalTermIsEnabled => TicklerTypeIsSelected && TermFrequencyId != (int)TicklerFrequency.OneTime;

        private void OnSetTicklerTypeId()
        {
            // An External tickler allows only FiscalYear and is forced to it; every other type may
            // use any frequency except OneTime and FiscalYear.
            if (Dto.TicklerTypeId == (int)TicklerType.External)
            {
                AvailableTermFrequencies = TermFrequencies.Where(f => f.Id == (int)TicklerFrequency.FiscalYear);
                TermFrequencyId = (int)TicklerFrequency.FiscalYear;
            }
            else
            {
                AvailableTermFrequencies = TermFrequencies.Where(f => f.Id != (int)TicklerFrequency.OneTime && f.Id != (int)TicklerFrequency.FiscalYear);
            }
        }

        /// <summary>
        /// Runs as async void, so callers don't wait for it and exceptions are caught and written
        /// to the console instead of propagating.
        /// </summary>
        private async void OnSetAccount(bool isLoading = false)
        {
            try
            {
                ExternalRecipients = await _accountService.GetAccountOwnersInterestedParties(AccountId);
                await TransactionViewModel.OnAccountChangedAsync(AccountId);

                // During the initial load the saved farm is kept; on a user-driven account change
                // it is cleared.
                if (!isLoading)
                    FarmId = null;

                _editableView.UpdateView();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
            }
        }

        private void SetFrequencyTerm(bool isLoading = false)
        {
            // The saved renewal term is kept while loading and cleared on any later frequency
            // change.
            if (!isLoading)
                Dto.RenewalTerm = null;

            // Weekly gives terms 1 to 30, while FiscalYear or Monthly give 1 to 12; any other
            // frequency leaves the previous list in place.
            if (TermFrequencyId == (int)TicklerFrequency.Weekly)
                RenewalTerms = Enumerable.Range(1, 30).ToList();
            else if (TermFrequencyId is ((int)TicklerFrequency.FiscalYear) or ((int)TicklerFrequency.Monthly))
                RenewalTerms = Enumerable.Range(1, 12).ToList();

            _editableView.UpdateView();
        }

        public void Cancel()
        {
            _parentListViewModel.CloseEditForm();
        }

        public async Task SaveAndCloseAsync()
        {
            // Stops when validation or saving fails, leaving the form open with its data.
            if (!await ValidateAndSaveAsync())
                return;

            await _parentListViewModel.UpdateHasItems();
            _parentListView.GridRebind();

            _parentListViewModel.CloseEditForm();
        }

        public async Task SaveAndAnotherAsync()
        {
            if (!await ValidateAndSaveAsync())
                return;

            // Resets first, so the new validation context below is built against the fresh DTO.
            await ResetAsync();

            _editableView.CreateNewValidationContext(this);
            await _parentListViewModel.UpdateHasItems();
            _parentListView.GridRebind();
        }

        private async Task ResetAsync()
        {
            // Starts with empty selection lists and a new pending transaction; for example, a
            // processing date on the last day of a month gives an effective date of the first of
            // the next month.
            Dto = new TicklerUpdateDto
            {
                Recipients = new List<int>(),
                RecipientGroups = new List<int>(),
                ReportTypes = new List<int>(),
                ExternalRecipients = new List<int>(),
                EffectiveDate = CurrentProcessingDate.AddDays(1).ToUtcDate(),
                PendingTransactionDto = new DebitCreditTransactionDto(),
                SendToAccountOfficer = true
            };

            // The new DTO has AccountId 0, so the wizard account is applied again.
            SetAccountIfWizardMode();
            // Since the new DTO's Id is 0, IsAdd is true and the transaction view model is created
            // in add mode.
            TransactionViewModel = CreateTransactionViewModel(Dto.PendingTransactionDto);

            await TransactionViewModel.OnLoadAsync(_editableView);
        }

        private async Task<bool> ValidateAndSaveAsync()
        {
            if (!_editableView.Validate())
                return false;

            if (!await SaveAsync())
                return false;

            return true;
        }

        private async Task<bool> SaveAsync()
        {
	        // The choice between update and create depends on Id: update returns a success flag,
	        // while create counts as success when it returns a non-null result.
	        _loaderAccessor.Loader.Show("");

			if (Dto.Id != 0)
            {
				var updated = await _ticklersService.UpdateAsync(Dto.Id, Dto);
				_loaderAccessor.Loader.Hide();
				return updated;
			}

            var created = await _ticklersService.CreateAsync(Dto);
	        _loaderAccessor.Loader.Hide();
			return created != null;
        }

        public async Task OnLoadAsync(IEditableView<TicklerCreateOrEditViewModel> editableView)
        {
            _editableView = editableView;
            // The view is stored first, because the account and frequency handlers below refresh
            // it.
            _editableView.CreateNewValidationContext(this);

            if (Dto.PendingTransactionDto != null)
            {
                // Copies the tickler's farm onto the pending transaction so both start out equal.
                Dto.PendingTransactionDto.FarmId = FarmId;
            }

            await TransactionViewModel.OnLoadAsync(_editableView);

            // Passing true keeps the saved farm and renewal term while the form loads.
            OnSetAccount(true);
            SetFrequencyTerm(true);
        }

        private void SetAccountIfWizardMode()
        {
            if (_wizardModeAccountId.HasValue)
            {
                AccountId = _wizardModeAccountId.Value;
            }
        }

        /// <summary>
        /// Each call builds a new view model, so ResetAsync gets one bound to the new
        /// pending-transaction DTO.
        /// </summary>
        private TicklerPendingTransactionViewModel CreateTransactionViewModel(DebitCreditTransactionDto dto)
        {
            return new TicklerPendingTransactionViewModel(
                dto,
                PostingCodes,
                IsAdd,
                _glAccountService,
                _namedPartyService,
                _securityService,
                _glBalanceService,
                _accountService);
        }
    }
}
