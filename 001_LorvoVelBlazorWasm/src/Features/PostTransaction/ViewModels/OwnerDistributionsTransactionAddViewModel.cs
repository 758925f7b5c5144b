/*
 * Drives the screen for entering or editing an owner distribution payment. InitializeAsync resets
 * the form, loads the departments and takes the department from the current user; choosing an
 * account loads that account's owners as rows and shows its cash balance. Calculate splits Amount
 * across the rows by ownership percentage, and UpdateFromAsync refills the form from a saved
 * transaction. SaveAsync rejects rows that do not sum exactly to Amount, then creates or updates
 * through the transactions service and notifies the mediator. Changing DepartmentId raises this
 * class's own PropertyChanged event, and the handler wired in the constructor answers it by
 * clearing AccountId.
 */
using AutoMapper;
using LorvoVel.BlazorWasm.Features.Transactions.ViewModels;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.OwnerDtos;
using LorvoVel.Shared.Dtos.TransactionDtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Extensions;
using LorvoVel.Shared.Transactions;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels
{
    public class OwnerDistributionsTransactionAddViewModel : TransactionAddViewModelBase, INotifyPropertyChanged
    {
        private readonly OrgService _orgService;
        private readonly OwnerService _ownerService;
        private readonly AccountService _accountService;
        private readonly IMapper _mapper;

        //Not User Editable, only used to store current user. The user may enter transactions for another department, which will be
        //stored in this.DepartmentId
        private UserOutDto _currentUser { get; set; }
        private int? _departmentId { get; set; }
        /// <summary>
        /// Hides the base event, so only subscribers to this class's event, including
        /// PropertyChangedHandler, see DepartmentId changes.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Fixed for this view model; in Edit mode IsEditableProperty never lets it change.
        /// </summary>
        public override int OperationTypeId { get { return 3; } }
        public List<OwnerDistributionViewModel> OwnerDistributions { get; set; }
        /// <summary>
        /// Callback for row edits, bound to OnItemEditAsync in the constructor.
        /// </summary>
        public Func<OwnerDistributionViewModel, Task> ItemEditAsync { get; }
        private const string _scrollToElement = "account";

        public IEnumerable<BankDto> Departments { get; set; }

        public int? DepartmentId
        {
            get { return _departmentId; }
            // Raising the event here is what makes PropertyChangedHandler reset AccountId whenever
            // the department is assigned.
            set { _departmentId = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Set only by a failed SaveAsync; Calculate and Reset clear it.
        /// </summary>
        public bool IsAmountMismatched { get; set; }
        public string AccountBalance { get; set; } = "0.00";

        public OwnerDistributionsTransactionAddViewModel(OwnerService ownerService,
                                            TransactionsService postTransactionService,
                                            IMapper mapper,
                                            TransactionsMediator transactionsMediator,
                                            OrgService orgService,
                                            IPostTransactionAddViewModel postTransactionAddViewModel,
                                            JSHelper JSHelper,
                                            ILoaderAccessor loaderAccessor,
                                            AccountService accountService)
            : base(postTransactionAddViewModel, postTransactionService, transactionsMediator, JSHelper, loaderAccessor)
        {
            _ownerService = ownerService;
            _mapper = mapper;
            _orgService = orgService;
            OwnerDistributions = new List<OwnerDistributionViewModel>();
            ItemEditAsync = OnItemEditAsync;
            _accountService = accountService;
            PropertyChanged += PropertyChangedHandler;
        }
        
        /// <summary>
        /// Worked example: Amount 0.10 and three owners at 33.33 each give 0.0333, rounded to 0.03
        /// per row, total 0.09. The diff is -0.01, so the last row becomes 0.04 and the rows sum to
        /// exactly 0.10, which SaveAsync requires.
        /// </summary>
        public async Task Calculate()
        {
            IsAmountMismatched = false;
            decimal totalShareAmount = 0;

            foreach (var item in OwnerDistributions)
            {
                //Math.Floor truncates decimal point and could cause amount discrepancy. Don't use.
                item.CheckAmount = Math.Round((Amount * item.Ownership) / 100, 2);
                totalShareAmount += item.CheckAmount;
            }

            //Adjust last row if necessary
            decimal diff = totalShareAmount - Amount;
            // Last() would throw on an empty list, and with no rows there is nothing to adjust.
            if (diff != 0 && OwnerDistributions.Any())
            {
                OwnerDistributions.Last().CheckAmount -= diff;
            }

            await Task.CompletedTask;
        }

        public async Task InitializeAsync(UserOutDto currentUser, ModalMode mode = ModalMode.Add)
        {
            Reset();
            RefreshContext(); //gets processing dates

            Departments = await _orgService.GetBanksAsync();

            _currentUser = currentUser;
            // Assigning DepartmentId also clears AccountId through PropertyChangedHandler.
            DepartmentId = _currentUser.DepartmentId;

            Mode = mode;

            StateHasChanged();
            await Task.CompletedTask;
        }

        public override async Task<bool> SaveAsync()
        {
            // Exact decimal comparison. With no rows the sum is 0, so only a zero Amount passes.
            if (OwnerDistributions.Sum(i => i.CheckAmount) != Amount)
            {
                IsAmountMismatched = true;
                return false;
            }

            var dto = _mapper.Map<OwnerDistributionsTransactionDto>(this);
            dto.EffectiveDate = EffectiveDate.ToUtcDate();
            // Unposted transactions carry no post date; posted ones take the current processing
            // date.
            dto.PostDate = IsPosted == false ? null : CurrentProcessingDate;
            // Requires DepartmentId to hold a value, because .Value throws on null.
            dto.DepartmentId = DepartmentId.Value;

            bool result = false;

            // In View mode neither branch runs, so no service call is made and false is returned.
            // Edit relies on TransactionSequenceNumber having been set by UpdateFromAsync.
            if (this.Mode == ModalMode.Add)
            {
                result = (await PostTransactionService.CreateOwnerDistributionsTransactionAsync(dto)) != null;
            }
            else if (this.Mode == ModalMode.Edit)
            {
                ((TransactionBaseDto)dto).Sequence = TransactionSequenceNumber.Value;
                result = (await PostTransactionService.UpdateOwnerDistributionsTransactionAsync(dto)) != null;
            }

            //notifies SearchTransactionVw to refresh grid for new or edited transaction
            if (result)
                TransactionsMediator.NotifyStateChanged(); 

            return result;
        }


        /// <summary>
        /// Writes the _accountId field directly, so AccountId's property logic is bypassed while
        /// clearing.
        /// </summary>
        public override async void Reset()
        {
            OwnerDistributions = new List<OwnerDistributionViewModel>();
            EffectiveDate = CurrentProcessingDate;
            IsAmountMismatched = false;
            //base properties
            _accountId = 0;
            Amount = 0.00M;

            //scroll window to top
            await JSHelper.ScrollToElement(_scrollToElement);
        }

        public override async Task OnAccountChangedAsync()
        {
            // Rows are rebuilt from scratch, so per-owner amounts and descriptions entered for the
            // previous account are discarded.
            OwnerDistributions = new List<OwnerDistributionViewModel>();

            if (AccountId != 0)
            {
                var owners = await _ownerService.GetValidOwnersAsync(AccountId);

                if (owners != null && owners.Any())
                {
                    foreach (var owner in owners)
                    {
                        var item = new OwnerDistributionViewModel(owner);
                        OwnerDistributions.Add(item);
                    }
                }
            }
            // The balance is fetched even when AccountId is 0. It is formatted with en-US
            // grouping, so 1234.5 shows as "1,234.50".
            decimal balance = await _accountService.GetAccountCashBalance(AccountId);
            AccountBalance = balance.ToString("N2", new CultureInfo("en-US"));
            StateHasChanged();
        }

        public async Task UpdateFromAsync(OwnerDistributionsTransactionDto transaction, ModalMode mode, int sequenceNumber)
        {
            Mode = mode;
            // DepartmentId is set before _accountId because the department change clears
            // AccountId; reversing the order would wipe the loaded account.
            DepartmentId = transaction.DepartmentId;

            // In Add mode the effective date from Reset is kept rather than the saved one.
            if (Mode == ModalMode.Edit || Mode == ModalMode.View)
            {
                EffectiveDate = transaction.EffectiveDate;
            }

            _accountId = transaction.AccountId;
            Amount = transaction.Amount;

            // Rows come from the account's currently valid owners, not only from the saved rows.
            var owners = await _ownerService.GetValidOwnersAsync(AccountId);

            // Saved rows with an OwnerId of 0 cannot be matched to owners, so they are copied
            // instead.
            if (transaction.OwnerDistributions.Any(d => d.OwnerId == 0))
            {
                SetOwnerDistributionsWithoutOwnerId(transaction, owners);
            }
            else
            {
                SetOwnerDistributionsByOwnerId(transaction, owners);
            }


            TransactionStatusId = transaction.TransactionStatusId;
            TransactionSequenceNumber = sequenceNumber;
            ReversalFlagId = transaction.ReversalFlagId ?? 0;
            PostDate = transaction.PostDate;

            SetCheckStatus(transaction);
        }

        /// <summary>
        /// Owners with no saved row keep the defaults from the OwnerDistributionViewModel
        /// constructor. Saved rows whose owner is no longer valid are dropped.
        /// </summary>
        void SetOwnerDistributionsByOwnerId(OwnerDistributionsTransactionDto transaction, ICollection<OwnerOutDto>? owners)
        {
            OwnerDistributions = new List<OwnerDistributionViewModel>();
            if (owners != null && owners.Any())
            {
                foreach (var owner in owners)
                {
                    var distributionDto = transaction.OwnerDistributions.FirstOrDefault(d => d.OwnerId == owner.Id);
                    var item = new OwnerDistributionViewModel(owner);
                    if (distributionDto != null)
                    {
                        item.CheckAmount = distributionDto.CheckAmount;
                        item.Description = TransactionDescriptionHelper.GetDescriptionWithoutGLName(distributionDto.Description);
                    }
                    OwnerDistributions.Add(item);
                }
            }
        }
        /// <summary>
        /// Every owner gets one row, carrying the amount and description of the saved distribution
        /// at the same position; two owners and two saved rows yield two rows.
        /// </summary>
        void SetOwnerDistributionsWithoutOwnerId(OwnerDistributionsTransactionDto transaction, ICollection<OwnerOutDto>? owners)
        {
            OwnerDistributions = new List<OwnerDistributionViewModel>();
            if (owners != null && owners.Any())
            {
                int index = 0;
                foreach (var owner in owners)
                {
                    var distributionDto = transaction.OwnerDistributions.ElementAtOrDefault(index++);
                    var item = new OwnerDistributionViewModel(owner);
                    if (distributionDto != null)
                    {
                        item.CheckAmount = distributionDto.CheckAmount;
                        item.Description = TransactionDescriptionHelper.GetDescriptionWithoutGLName(distributionDto.Description);
                    }
                    OwnerDistributions.Add(item);
                }
            }
        }

        public override bool IsEditableProperty(string propertyName)
        {
            if (Mode == ModalMode.Edit)
            {
                // Once posted in the last fiscal year, nothing in Edit mode is editable.
                if (IsPostedLastFiscalYear())
                    return false;

                //op type can't change after transaction first saved in db
                if (propertyName == nameof(OperationTypeId))
                {
                    return false;
                }
                else if ((IsCheckPrinted || IsAfterDateRoll()) && !(propertyName.Contains("Description")))
                {
                    return false;
                }

                return true;
            }
            else if (Mode == ModalMode.Add)
            {
                //can edit all properties
                return true;
            }

            // Any other mode, such as View, makes every property read-only.
            return false;
        }

        async Task OnItemEditAsync(OwnerDistributionViewModel arg)
        {
            // Matches on OwnerId and updates only the first match; an unknown owner is ignored.
            var item = OwnerDistributions.FirstOrDefault(i => i.OwnerId == arg.OwnerId);

            if (item != null)
            {
                item.CheckAmount = arg.CheckAmount;
                item.Description = arg.Description;
            }

            await Task.CompletedTask;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        private void PropertyChangedHandler(object? sender, PropertyChangedEventArgs args)
        {
            // A department change invalidates the chosen account, so AccountId is reset to 0.
            if (args.PropertyName == nameof(DepartmentId))
            {
                AccountId = 0;
            }
        }

        public override async Task Refresh()
        {
            // Only re-reads the balance. Unlike OnAccountChangedAsync, it does not call
            // StateHasChanged.
            decimal balance = await _accountService.GetAccountCashBalance(AccountId);
            AccountBalance = balance.ToString("N2", new CultureInfo("en-US"));
        }
    }



}
