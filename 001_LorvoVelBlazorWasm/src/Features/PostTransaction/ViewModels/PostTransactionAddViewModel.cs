/*
 * Coordinates the "post transaction" add/edit dialog by owning six sub-view-models, one per
 * operation type (debit/credit, owner distribution, patronage, tax bill payment, grain sale
 * settlement, money market interest), and initializing whichever one matches the selected
 * operation type. Both InitializeAsync overloads load the operation-type lookup, the current user,
 * the processing date and the department balancing statuses, and push the last two into every
 * sub-view-model before any of them is initialized. The edit overload then reads a stored
 * transaction and hydrates only the matching sub-view-model. Setting OperationTypeId afterwards
 * reinitializes the newly chosen sub-view-model, and the host view supplies StateHasChanged so
 * each load ends with a re-render.
 */
using AutoMapper;
using LorvoVel.BlazorWasm.Factories;
using LorvoVel.BlazorWasm.Features.Transactions.ViewModels;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.BlazorWasm.ViewModels.Parties;
using LorvoVel.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.DepartmentBalancing;
using LorvoVel.Shared.Dtos.Org;
using LorvoVel.Shared.Dtos.TransactionDtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels
{
    /// <summary>
    /// Contract the dialog uses; it exposes only the overload that loads an existing transaction by
    /// sequence number, so the parameterless InitializeAsync is reachable only through the concrete
    /// class.
    /// </summary>
    public interface IPostTransactionAddViewModel
    {
        /// <summary>
        /// Callback invoked at the end of every load; the view replaces it so the view model can
        /// trigger a re-render.
        /// </summary>
        Action StateHasChanged { get; set; }
        IEnumerable<LookupDto> OperationTypes { get; set; }
        int OperationTypeId { get; set; }
        DebitCreditTransactionAddViewModel DebitCreditTransactionAddViewModel { get; set; }
        OwnerDistributionsTransactionAddViewModel OwnerDistributionsTransactionAddViewModel { get; set; }
        PatronageTransactionAddViewModel PatronageTransactionAddViewModel { get; set; }
        TaxBillPaymentTransactionViewModel TaxBillPaymentTransactionViewModel { get; set; }
        GrainSaleSettlementTransactionViewModel GrainSaleSettlementTransactionViewModel { get; set; }
        MoneyMarketInterestTransactionViewModel MoneyMarketInterestTransactionViewModel { get; set; }

        /// <summary>
        /// Loads the transaction with the given sequence number and prepares the matching
        /// sub-view-model in the given mode.
        /// </summary>
        Task InitializeAsync(int sequenceNumber, ModalMode mode);
    }

    /// <summary>
    /// Passes itself into each sub-view-model it creates, so every sub-view-model holds a reference
    /// back to this instance.
    /// </summary>
    public class PostTransactionAddViewModel : IPostTransactionAddViewModel
    {
        private readonly MoneyMarketService _moneyMarketService;
        private readonly TransactionsService _transactionService;
        private readonly OrgService _orgService;
        private readonly AccountService _accountService;
        private readonly GLAccountService _glAccountService;
        private readonly FarmService _farmService;
        private readonly OwnerService _ownerService;
        private readonly NamedPartyService _namedPartyService;
        private readonly SecurityService _securityService;
        private readonly LookupService _lookupService;
        private readonly PartyCreateOrEditViewModelFactory _partyCreateOrEditViewModelFactory;
        private readonly IMapper _mapper;
        private readonly TransactionsMediator _transactionsMediator;
        private readonly UsersService _usersService;
        private readonly CommitmentService _commitmentService;
        /// <summary>
        /// Backing field for OperationTypeId; the InitializeAsync overloads write it directly so
        /// that setting it does not start the reinitialization the public setter performs.
        /// </summary>
        private int _operationTypeId;
        /// <summary>
        /// Stays null until one of the InitializeAsync overloads runs; before that, any
        /// sub-view-model initialized through the OperationTypeId setter receives null as the user.
        /// </summary>
        private UserOutDto _currentUser = null;
        private readonly ProcessingDateService _processingDateService;
        private readonly DepartmentBalancingService _departmentBalancingService;

        /// <summary>
        /// glBalanceService, taxBillService, errorHandlerAccessor, JSHelper and loaderAccessor are
        /// not stored; some of them are only handed to the sub-view-models built below.
        /// </summary>
        public PostTransactionAddViewModel(
            TransactionsService transactionService,
            OrgService orgService,
            AccountService accountService,
            GLAccountService glAccountService,
            GLBalanceService glBalanceService,
            FarmService farmService,
            OwnerService ownerService,
            NamedPartyService namedPartyService,
            SecurityService securityService,
            LookupService lookupService,
            PartyCreateOrEditViewModelFactory partyCreateOrEditViewModelFactory,
            IMapper mapper,
            TransactionsMediator transactionsMediator,
            UsersService usersService,
            TaxBillService taxBillService,
            IErrorHandlerAccessor errorHandlerAccessor,
            CommitmentService commitmentService,
            JSHelper JSHelper,
            ProcessingDateService processingDateService,
            MoneyMarketService moneyMarketService,
            DepartmentBalancingService departmentBalancingService,
            ILoaderAccessor loaderAccessor)
        {
            _transactionService = transactionService;
            _orgService = orgService;
            _accountService = accountService;
            _glAccountService = glAccountService;
            _farmService = farmService;
            _ownerService = ownerService;
            _namedPartyService = namedPartyService;
            _securityService = securityService;
            _lookupService = lookupService;
            _partyCreateOrEditViewModelFactory = partyCreateOrEditViewModelFactory;
            _mapper = mapper;
            _transactionsMediator = transactionsMediator;
            _usersService = usersService;
            _commitmentService = commitmentService;
            _processingDateService = processingDateService;
            _moneyMarketService = moneyMarketService;
            _departmentBalancingService = departmentBalancingService;

            // All six sub-view-models are built eagerly, once per instance, and share the same
            // service objects; the initialize methods only reload them and never replace them.
            DebitCreditTransactionAddViewModel = new DebitCreditTransactionAddViewModel(
                _transactionService, _orgService, _glAccountService, _farmService, _namedPartyService,
                _lookupService, _partyCreateOrEditViewModelFactory, _mapper, _transactionsMediator,
                this, JSHelper, _accountService, loaderAccessor);

            OwnerDistributionsTransactionAddViewModel = new OwnerDistributionsTransactionAddViewModel(
                _ownerService, _transactionService, _mapper, _transactionsMediator, _orgService, this, JSHelper, loaderAccessor, _accountService);

            PatronageTransactionAddViewModel = new PatronageTransactionAddViewModel(
                _transactionService, _orgService, _namedPartyService, _lookupService,
                _partyCreateOrEditViewModelFactory, _mapper, _transactionsMediator, this, JSHelper, loaderAccessor, _glAccountService,
                _accountService);

            TaxBillPaymentTransactionViewModel = new TaxBillPaymentTransactionViewModel(
                this, _transactionService, _transactionsMediator, _namedPartyService,
                _lookupService, _usersService, _orgService, taxBillService, JSHelper, loaderAccessor);

            GrainSaleSettlementTransactionViewModel = new GrainSaleSettlementTransactionViewModel(
                _transactionService, _orgService, _farmService, _securityService, _usersService, _mapper,
                _transactionsMediator, _commitmentService, _accountService, errorHandlerAccessor, this, JSHelper, loaderAccessor);

            MoneyMarketInterestTransactionViewModel = new MoneyMarketInterestTransactionViewModel(
                _moneyMarketService, _securityService, this, _transactionService, _transactionsMediator, errorHandlerAccessor,
                JSHelper, loaderAccessor);

            // Default is a no-op, so loads finish without error even when no view has attached a
            // callback yet.
            StateHasChanged = () =>
            {
                // Override and inject Blazor.StateHasChanged() to refresh view
            };
        }

        public IEnumerable<LookupDto> OperationTypes { get; set; }
        public DebitCreditTransactionAddViewModel DebitCreditTransactionAddViewModel { get; set; }
        public OwnerDistributionsTransactionAddViewModel OwnerDistributionsTransactionAddViewModel { get; set; }
        public PatronageTransactionAddViewModel PatronageTransactionAddViewModel { get; set; }
        public TaxBillPaymentTransactionViewModel TaxBillPaymentTransactionViewModel { get; set; }
        public GrainSaleSettlementTransactionViewModel GrainSaleSettlementTransactionViewModel { get; set; }
        public MoneyMarketInterestTransactionViewModel MoneyMarketInterestTransactionViewModel { get; set; }
        public Action StateHasChanged { get; set; }
        public PartyCreateOrEditViewModel Party { get; set; }
        /// <summary>
        /// Set to true at the start of each load and back to false once the load finishes, just
        /// before StateHasChanged.
        /// </summary>
        public bool IsLoading { get; set; }

        /// <summary>
        /// Assigning a value starts OnOperationTypeChangedAsync without awaiting it, so the setter
        /// returns while the sub-view-model is still loading; IsLoading and the final
        /// StateHasChanged report when it is done.
        /// </summary>
        public int OperationTypeId
        {
            get { return _operationTypeId; }
            set
            {
                _operationTypeId = value;
                OnOperationTypeChangedAsync();
            }
        }

        /// <summary>
        /// Prepares the dialog for a new transaction, with debit/credit as the sub-view-model that
        /// is initialized up front.
        /// </summary>
        public async Task InitializeAsync()
        {
            IsLoading = true;

            OperationTypes = await _lookupService.GetPostingTransactionTypesAsync();
            // The user has to be fetched before the debit/credit initialization below, which
            // receives it as an argument.
            _currentUser = await _usersService.GetCurrentUser();
            // Processing date and balancing statuses are pushed to all sub-view-models before any
            // of them is initialized.
            await SetCurrentProcessingDateAsync();
            await SetDepartmentBalancingStatusesAsync();

            await DebitCreditTransactionAddViewModel.InitializeAsync(_currentUser, ModalMode.Add);

            // Selects the first lookup entry, or 0 when the lookup is empty; for example, lookups
            // with ids 3 and 5 give 3. The backing field is used so that debit/credit is not
            // initialized a second time.
            _operationTypeId = OperationTypes.FirstOrDefault()?.Id ?? 0;

            IsLoading = false;
            StateHasChanged();
        }

        /// <summary>
        /// Edit/view path: the stored transaction's operation type decides which sub-view-model is
        /// initialized, and the others are left as they are.
        /// </summary>
        public async Task InitializeAsync(int sequenceNumber, ModalMode mode)
        {
            IsLoading = true;

            OperationTypes = await _lookupService.GetPostingTransactionTypesAsync();

            // The details DTO carries the operation type code plus one nested DTO per type; only
            // the nested DTO for that type is read below.
            var transactionDetails = await _transactionService.GetTransactionDetails(sequenceNumber);

            _currentUser = await _usersService.GetCurrentUser();
            await SetCurrentProcessingDateAsync();
            await SetDepartmentBalancingStatusesAsync();

            // Each branch follows the same order: set the selected type id to the enum's integer
            // value, initialize the sub-view-model as for a new entry, apply the stored
            // transaction with the caller's mode through UpdateFrom, then look up the account to
            // copy its tax year end month.
            switch (transactionDetails.OperationTypeCode)
            {
                // Debit/Credit
                case OperationTypeCode.DebitCredit:
                    _operationTypeId = (int)OperationTypeCode.DebitCredit;
                    // Initialization is always done in Add mode; the requested mode is applied
                    // only by the UpdateFrom call that follows.
                    await DebitCreditTransactionAddViewModel.InitializeAsync(_currentUser, ModalMode.Add);
                    await DebitCreditTransactionAddViewModel.UpdateFrom(transactionDetails.DebitCreditTransaction, mode, sequenceNumber);
                    // When the nested DTO is null, accountId is null, no account is fetched, and
                    // TaxYearEndMonth ends up null.
                    var accountId = transactionDetails.DebitCreditTransaction?.AccountId;
                    var account = accountId != null ?
                        await _accountService.GetAsync((int)accountId) :
                        null;
                    DebitCreditTransactionAddViewModel.TaxYearEndMonth = account?.TaxYearEndMonth;
                    break;

                // Owner Distribution
                case OperationTypeCode.OwnerDistribution:
                    // Reuses the accountId and account variables declared in the debit/credit
                    // case; switch sections share one scope.
                    _operationTypeId = (int)OperationTypeCode.OwnerDistribution;
                    await OwnerDistributionsTransactionAddViewModel.InitializeAsync(_currentUser, ModalMode.Add);
                    await OwnerDistributionsTransactionAddViewModel.UpdateFromAsync(transactionDetails.OwnerDistribution, mode, sequenceNumber);
                    accountId = transactionDetails.OwnerDistribution?.AccountId;
                    account = accountId != null ?
                        await _accountService.GetAsync((int)accountId) :
                        null;
                    OwnerDistributionsTransactionAddViewModel.TaxYearEndMonth = account?.TaxYearEndMonth;
                    break;


                // Patronage
                case OperationTypeCode.Patronage:
                    _operationTypeId = (int)OperationTypeCode.Patronage;
                    await PatronageTransactionAddViewModel.InitializeAsync(_currentUser, ModalMode.Add);
                    PatronageTransactionAddViewModel.UpdateFrom(transactionDetails.PatronageTransaction, mode, sequenceNumber);
                    accountId = transactionDetails.PatronageTransaction?.AccountId;
                    account = accountId != null ?
                        await _accountService.GetAsync((int)accountId) :
                        null;
                    PatronageTransactionAddViewModel.TaxYearEndMonth = account?.TaxYearEndMonth;
                    // Patronage is the only branch that also copies the stored farm id onto the
                    // sub-view-model.
                    PatronageTransactionAddViewModel.FarmId = transactionDetails.PatronageTransaction?.FarmId;
                    break;

                // Tax Bill Payment
                case OperationTypeCode.TaxPayment:
                    _operationTypeId = (int)OperationTypeCode.TaxPayment;
                    await TaxBillPaymentTransactionViewModel.InitializeAsync(_currentUser, ModalMode.Add);
                    TaxBillPaymentTransactionViewModel.UpdateFrom(transactionDetails.TaxBillTransactionDetailsDto, mode, sequenceNumber);
                    accountId = transactionDetails.TaxBillTransactionDetailsDto?.AccountId;
                    account = accountId != null ?
                        await _accountService.GetAsync((int)accountId) :
                        null;
                    TaxBillPaymentTransactionViewModel.TaxYearEndMonth = account?.TaxYearEndMonth;
                    break;

                // Grain Sale Settlement
                case OperationTypeCode.GrainSaleSettlement:
                    _operationTypeId = (int)OperationTypeCode.GrainSaleSettlement;
                    // Grain sale settlement and money market initialization take no user argument,
                    // unlike the other four.
                    await GrainSaleSettlementTransactionViewModel.InitializeAsync(ModalMode.Add);
                    GrainSaleSettlementTransactionViewModel.UpdateFrom(transactionDetails.GrainSaleSettlementTransactionDto, mode, sequenceNumber);
                    accountId = transactionDetails.GrainSaleSettlementTransactionDto?.AccountId;
                    account = accountId != null ?
                        await _accountService.GetAsync((int)accountId) :
                        null;
                    GrainSaleSettlementTransactionViewModel.TaxYearEndMonth = account?.TaxYearEndMonth;
                    break;

                // Money Market
                case OperationTypeCode.MoneyMarketInterest:
                    _operationTypeId = (int)OperationTypeCode.MoneyMarketInterest;
                    await MoneyMarketInterestTransactionViewModel.InitializeAsync();
                    MoneyMarketInterestTransactionViewModel.UpdateFrom(transactionDetails.MoneyMarketInterestTransactionDto, mode, sequenceNumber);
                    // Money market reads the account id back from the sub-view-model after
                    // UpdateFrom instead of from the DTO, and treats 0 as "no account", clearing
                    // TaxYearEndMonth without calling the account service.
                    if (MoneyMarketInterestTransactionViewModel.AccountId == 0)
                    {
                        MoneyMarketInterestTransactionViewModel.TaxYearEndMonth = null;
                    }
                    else
                    {
                        accountId = MoneyMarketInterestTransactionViewModel.AccountId;
                        account = accountId != null ?
                            await _accountService.GetAsync((int)accountId) :
                            null;
                        MoneyMarketInterestTransactionViewModel.TaxYearEndMonth = account?.TaxYearEndMonth;
                    }
                    break;


                // For an unrecognized code the selected id keeps its previous value and no
                // sub-view-model is loaded, but the loading flag is still cleared and the view
                // refreshed.
                default:
                    break;
            }

            IsLoading = false;
            StateHasChanged();
        }

        /// <summary>
        /// Fetches the processing date once and gives the same converted DateTime to all six
        /// sub-view-models, so they all validate against one date.
        /// </summary>
        private async Task SetCurrentProcessingDateAsync()
        {
            var dto = await _processingDateService.GetProcessingDateAsync();
            var currentProcessingDate = dto.Current.ToDateTime();
            DebitCreditTransactionAddViewModel.CurrentProcessingDate = currentProcessingDate;
            OwnerDistributionsTransactionAddViewModel.CurrentProcessingDate = currentProcessingDate;
            PatronageTransactionAddViewModel.CurrentProcessingDate = currentProcessingDate;
            TaxBillPaymentTransactionViewModel.CurrentProcessingDate = currentProcessingDate;
            GrainSaleSettlementTransactionViewModel.CurrentProcessingDate = currentProcessingDate;
            MoneyMarketInterestTransactionViewModel.CurrentProcessingDate = currentProcessingDate;
        }
        /// <summary>
        /// Fetches balancing statuses and indexes them by department id for lookup by the
        /// sub-view-models.
        /// </summary>
        private async Task SetDepartmentBalancingStatusesAsync()
        {
            var dtos = await _departmentBalancingService.GetBalancingStatusesAsync();
            // ToDictionary throws ArgumentException if two statuses share a DepartmentId, and that
            // exception propagates out of InitializeAsync.
            var statuses = dtos.ToDictionary(s => s.DepartmentId);

            // All six sub-view-models receive the same dictionary instance, not separate copies.
            DebitCreditTransactionAddViewModel.DepartmentBalancingStatuses = statuses;
            OwnerDistributionsTransactionAddViewModel.DepartmentBalancingStatuses = statuses;
            PatronageTransactionAddViewModel.DepartmentBalancingStatuses = statuses;
            TaxBillPaymentTransactionViewModel.DepartmentBalancingStatuses = statuses;
            GrainSaleSettlementTransactionViewModel.DepartmentBalancingStatuses = statuses;
            MoneyMarketInterestTransactionViewModel.DepartmentBalancingStatuses = statuses;
        }

        /// <summary>
        /// Reinitializes the sub-view-model whose own OperationTypeId equals the selected id; the
        /// first match in the chain wins, and an id that matches none leaves every sub-view-model
        /// untouched.
        /// </summary>
        private async Task OnOperationTypeChangedAsync()
        {
            IsLoading = true;
            try
            {
                // Each comparison reads the public property, which returns the field just set by
                // the setter that started this call.
                if (OperationTypeId == DebitCreditTransactionAddViewModel.OperationTypeId)
                {
                    await DebitCreditTransactionAddViewModel.InitializeAsync(_currentUser, ModalMode.Add);
                }
                else if (OperationTypeId == PatronageTransactionAddViewModel.OperationTypeId)
                {
                    await PatronageTransactionAddViewModel.InitializeAsync(_currentUser, ModalMode.Add);
                }
                else if (OperationTypeId == OwnerDistributionsTransactionAddViewModel.OperationTypeId)
                {
                    await OwnerDistributionsTransactionAddViewModel.InitializeAsync(_currentUser, ModalMode.Add);
                }
                else if (OperationTypeId == TaxBillPaymentTransactionViewModel.OperationTypeId)
                {
                    await TaxBillPaymentTransactionViewModel.InitializeAsync(_currentUser, ModalMode.Add);
                }
                else if (OperationTypeId == GrainSaleSettlementTransactionViewModel.OperationTypeId)
                {
                    await GrainSaleSettlementTransactionViewModel.InitializeAsync(ModalMode.Add);
                }
                else if (OperationTypeId == MoneyMarketInterestTransactionViewModel.OperationTypeId)
                {
                    await MoneyMarketInterestTransactionViewModel.InitializeAsync();
                }
            }
            catch (Exception ex)
            {
                // Failures are written to the error console rather than rethrown; the caller never
                // awaits this task, so a rethrown exception would go unobserved.
                Console.Error.WriteLine(ex);
            }
            finally
            {
            // Runs on success or failure, so the loading indicator is always cleared and the view
            // re-rendered after a type change.
            IsLoading = false;
            StateHasChanged();
            }
        }
    }
}
