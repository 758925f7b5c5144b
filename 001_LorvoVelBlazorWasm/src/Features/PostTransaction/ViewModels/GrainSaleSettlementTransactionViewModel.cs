/*
 * Drives a two-step grain sale settlement entry. In the Select step the user picks department,
 * security, account and farm, and the first grid loads that farm's commitments for the security.
 * In the Item step the chosen commitments and the fee amounts give the net deposit. Cascading
 * setters clear the later choices and the grid selection whenever an earlier choice changes.
 * SelectedGrainSaleSettlementItems reads the live grid selection during Select and a stored
 * snapshot afterwards; Settle takes that snapshot. UpdateFrom loads a saved transaction into
 * backing fields and _editItems, which ReadItems then shows instead of fetching commitments, and
 * SaveAsync maps the whole view model to a SettlementTransactionDto and creates or updates it
 * according to Mode.
 */
using AutoMapper;
using LorvoVel.BlazorWasm.Annotations;
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Features.Transactions.ViewModels;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AutocompleteDtos;
using LorvoVel.Shared.Dtos.CommitmentDtos;
using LorvoVel.Shared.Dtos.SettlementDtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Extensions;
using LorvoVel.Shared.Transactions;
using Microsoft.AspNetCore.Components.Forms;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Claims;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels
{
    public class GrainSaleSettlementTransactionViewModel : TransactionAddViewModelBase, INotifyPropertyChanged
    {
        // ReSharper disable once InconsistentNaming
        private const string _scrollToElement = "SecurityId";
        private readonly OrgService _orgService;
        private readonly FarmService _farmService;
        private readonly SecurityService _securityService;
        private readonly CommitmentService _commitmentService;
        private readonly AccountService _accountService;
        private readonly UsersService _usersService;
        private readonly IMapper _mapper;
        private readonly ErrorHandler _errorHandler;
        private int? _farmId;
        private int? _departmentId;
        private int? _securityId;
        /// <summary>
        /// Starts at Select. Assigning Step through the property refreshes the context and
        /// re-renders the parent.
        /// </summary>
        private GrainSaleSettlementTransactionStep _step= GrainSaleSettlementTransactionStep.Select;

        /// <summary>
        /// Fee amounts. Each setter recomputes NetDeposit, so they are subtracted from the gross as
        /// soon as they are entered.
        /// </summary>
        private decimal _checkOff;
        private decimal _storage;
        private decimal _shelling;
        private decimal _marketing;
        private decimal _drying;
        private decimal _trucking;
        private decimal _inFund;
        private UserOutDto _currentUser;
        public IList<GrainSaleSettlementItemViewModel> GrainSaleSettlementItems { get; set; } =
            new List<GrainSaleSettlementItemViewModel>();

        /// <summary>
        /// Preformatted en-US "N2" text, written by OnAccountChangedAsync and Refresh.
        /// </summary>
        public string AccountBalance { get; set; } = "0.00";
        /// <summary>
        /// Selection snapshot used once Step leaves Select. Settle fills it,
        /// CommitmentsEditedCallback replaces it, and RestoreGridSelectedItems copies it back onto
        /// reloaded rows.
        /// </summary>
        private IList<GrainSaleSettlementItemViewModel> _selectedGrainSaleSettlementItems;
        private string _checkOffDescription;
        private string _storageDescription;
        private string _shellingDescription;
        private string _marketingDescription;
        private string _dryingDescription;
        private string _truckingDescription;
        private string _inFundDescription;
        /// <summary>
        /// Mirrors HasSelectedItems through PropertyChangedHandler. It is also forced true when
        /// saved edit lines are loaded into the grid.
        /// </summary>
        public bool CanSettle;
        private decimal _checkAmount;
        private bool _suppressFee;
        /// <summary>
        /// Settlement lines loaded by UpdateFrom. While this list is non-empty, ReadItems shows
        /// these lines and skips the commitment query. Reset empties it.
        /// </summary>
        private IList<GrainSaleSettlementItemViewModel> _editItems;

        public event PropertyChangedEventHandler PropertyChanged;

        public GrainSaleSettlementTransactionViewModel(TransactionsService postTransactionService,
            OrgService orgService,
            FarmService farmService,
            SecurityService securityService,
            UsersService usersService,
            IMapper mapper,
            TransactionsMediator transactionsMediator,
            CommitmentService commitmentService,
            AccountService accountService,
            IErrorHandlerAccessor errorHandlerAccessor,
            IPostTransactionAddViewModel postTransactionAddViewModel,
            JSHelper JSHelper,
            ILoaderAccessor loaderAccessor)
            : base(postTransactionAddViewModel, postTransactionService, transactionsMediator, JSHelper, loaderAccessor)
        {
            _orgService = orgService;
            _farmService = farmService;
            _securityService = securityService;
            _usersService = usersService;
            _mapper = mapper;
            _commitmentService = commitmentService;
            _accountService = accountService;
            _errorHandler = errorHandlerAccessor.ErrorHandler;

            Departments = new List<BankDto>();
            _selectedGrainSaleSettlementItems = new List<GrainSaleSettlementItemViewModel>();

            _editItems = new List<GrainSaleSettlementItemViewModel>();

            // Listens to its own notifications, so the HasSelectedItems signal raised by
            // OnSelectedItemsChangedAction updates CanSettle and the gross total.
            PropertyChanged += PropertyChangedHandler;
        }

        /// <summary>
        /// Grids for the Select and Item steps. Either may be null until it is rendered, which is
        /// why most uses go through null checks.
        /// </summary>
        public NorroLin<GrainSaleSettlementItemViewModel>? GrainSaleSettlementListGrid { get; set; }
        public NorroLin<GrainSaleSettlementItemViewModel>? GrainSaleSettlementListGridStep2 { get; set; }

        public override int OperationTypeId => (int)LookupCode.BankTransactionType_GrainSaleSettlement;

        public IEnumerable<LookupDto> OperationTypes { get; set; } = null!;

        public int? TransactionSubTypeId { get; set; }

        public IEnumerable<BankDto> Departments { get; set; }

        /// <summary>
        /// Changing the department assigns SecurityId, and that setter zeros AccountId, so one new
        /// department clears the whole chain. Setting the same value changes nothing.
        /// </summary>
        public int? DepartmentId
        {
            get => _departmentId;
            set
            {
                if (_departmentId != value)
                {
                    _departmentId = value;
                    SecurityId = null;
                    ResetSelectedCommits();
                }
            }
        }

        /// <summary>
        /// Clears the kept selection, recomputes the gross total, then gives the first grid an empty
        /// selection when that grid exists.
        /// </summary>
        private void ResetSelectedCommits()
        {
            _selectedGrainSaleSettlementItems = new List<GrainSaleSettlementItemViewModel>();
            CalculateTotalGrossSale();
            if (GrainSaleSettlementListGrid is not null)
            {
                GrainSaleSettlementListGrid.SelectedItems = new List<GrainSaleSettlementItemViewModel>();
            }
        }

        /// <summary>
        /// There is no equality check here, so even assigning the current value zeros AccountId and
        /// clears the selection.
        /// </summary>
        public int? SecurityId
        {
            get => _securityId;
            set
            {
                _securityId = value;
                AccountId = 0;
                ResetSelectedCommits();
            }
        }

        /// <summary>
        /// A changed farm starts a grid rebind on a background task without awaiting it, so
        /// ReadItems runs later against the new FarmId.
        /// </summary>
        public int? FarmId
        {
            get => _farmId;
            set
            {
                if (_farmId != value)
                {
                    _farmId = value;
                    // Fire-and-forget: exceptions from the rebind are not seen by this setter.
                    Task.Run(() => OnSelectedFarmIdChangeAsync(value));
                    ResetSelectedCommits();
                }
            }
        }

        public AutocompleteItemDto SelectedFarm { get; private set; } = null!;

        public string FarmName { get; set; } = null!;

        /// <summary>
        /// During Select this returns a fresh copy of the grid selection, or an empty list when
        /// there is no grid. In later steps it returns the snapshot. The setter only replaces the
        /// snapshot and never touches the grid.
        /// </summary>
        public IList<GrainSaleSettlementItemViewModel> SelectedGrainSaleSettlementItems
        {
            get
            {
                if(Step==GrainSaleSettlementTransactionStep.Select)
                {
                    return GrainSaleSettlementListGrid?.SelectedItems.ToList() ?? new List<GrainSaleSettlementItemViewModel>();
                }
                return _selectedGrainSaleSettlementItems;
            }
            set => _selectedGrainSaleSettlementItems = value;
        }

        public GrainSaleSettlementTransactionStep Step
        {
            get => _step;
            set
            {
                _step = value;
                RefreshContext();
                ParentStateHasChanged();
            }
        }

        public decimal CheckOff
        {
            get => _checkOff;
            set
            {
                _checkOff = value;
                RefreshNetDeposit();
            }
        }

        /// <summary>
        /// Description properties are plain storage. They do not affect NetDeposit and are edited
        /// separately from the amounts in IsEditableProperty.
        /// </summary>
        public string CheckOffDescription
        {
            get => _checkOffDescription;
            set => _checkOffDescription = value;
        }

        public decimal Storage
        {
            get => _storage;
            set
            {
                _storage = value;
                RefreshNetDeposit();
            }
        }

        public string StorageDescription
        {
            get => _storageDescription;
            set => _storageDescription = value;
        }

        public decimal Shelling
        {
            get => _shelling;
            set
            {
                _shelling = value;
                RefreshNetDeposit();
            }
        }

        public string ShellingDescription
        {
            get => _shellingDescription;
            set => _shellingDescription = value;
        }

        public decimal Marketing
        {
            get => _marketing;
            set
            {
                _marketing = value;
                RefreshNetDeposit();
            }
        }

        public string MarketingDescription
        {
            get => _marketingDescription;
            set => _marketingDescription = value;
        }

        public decimal Drying
        {
            get => _drying;
            set
            {
                _drying = value;
                RefreshNetDeposit();
            }
        }

        public string DryingDescription
        {
            get => _dryingDescription;
            set => _dryingDescription = value;
        }

        public decimal Trucking
        {
            get => _trucking;
            set
            {
                _trucking = value;
                RefreshNetDeposit();
            }
        }

        public string TruckingDescription
        {
            get => _truckingDescription;
            set => _truckingDescription = value;
        }

        public decimal InFund
        {
            get => _inFund;
            set
            {
                _inFund = value;
                RefreshNetDeposit();
            }
        }

        public string InFundDescription
        {
            get => _inFundDescription;
            set => _inFundDescription = value;
        }

        /// <summary>
        /// Set by RefreshNetDeposit. The public setter lets Reset and GoBack zero it.
        /// </summary>
        public decimal NetDeposit { get; set; }

        public decimal CheckAmount
        {
            get => _checkAmount;
            set => _checkAmount = value;
        }

        public bool SuppressFee
        {
            get => _suppressFee;
            set => _suppressFee = value;
        }

        /// <summary>
        /// Rebinding the first grid makes it call ReadItems, which reads FarmId itself.
        /// </summary>
        public async Task OnSelectedFarmIdChangeAsync(int? farmId)
        {
            await RebindFarmsDataGridAsync();
        }

        /// <summary>
        /// Read handler for the Select grid. It works in two modes: saved edit lines are shown
        /// as-is and all of them selected, otherwise the current commitments are fetched and any
        /// earlier selection is reapplied.
        /// </summary>
        public async Task ReadItems(GridReadEventArgs args)
        {
            if (_editItems.Any())
            {
                GrainSaleSettlementItems = _editItems;

                args.Data = GrainSaleSettlementItems;

                args.Total = GrainSaleSettlementItems.Count;

                // Every saved line starts selected, so the edited transaction can go straight to
                // Settle.
                GrainSaleSettlementListGrid.SelectedItems = _editItems;

                CanSettle = true;

                StateHasChanged.Invoke();
            }
            else
            {
                // Without both a farm and a security there is no server call and the grid shows an
                // empty list.
                var commitments = FarmId != null && SecurityId != null
                    ? await _commitmentService.GetCommitments(FarmId.Value, SecurityId.Value)
                    : new List<CommitmentOutDto>();

                // Sorting by elevator, then location, keeps one elevator's lines together. This
                // helps because ValidateGridData rejects a selection that spans more than one
                // elevator.
                var commitmentItems = commitments.OrderBy(i => i.ElevatorName).ThenBy(i => i.LocationName).ToList();

                var temp = new List<GrainSaleSettlementItemViewModel>();
                foreach (var commitmentItem in commitmentItems)
                {
                    if (commitmentItem is null) { continue; }
                    var c = new GrainSaleSettlementItemViewModel(commitmentItem);
                    temp.Add(c);
                }

                GrainSaleSettlementItems = temp;

                args.Data = GrainSaleSettlementItems;

                args.Total = GrainSaleSettlementItems.Count;

                // The rows are new instances, so the grid would lose its selection.
                // RestoreGridSelectedItems matches rows by CommitmentId instead.
                RestoreGridSelectedItems();
            }
        }

        /// <summary>
        /// Refetches commitments after they are edited elsewhere. It keeps only those whose
        /// CommitmentId is in the current selection, builds fresh rows from the server data, makes
        /// them the snapshot and the Item grid's contents, and recomputes the net deposit.
        /// </summary>
        public async Task CommitmentsEditedCallback()
        {

            var commitments = FarmId != null && SecurityId != null
                    ? await _commitmentService.GetCommitments(FarmId.Value, SecurityId.Value)
                    : new List<CommitmentOutDto>();

            var commitmentItems = commitments.OrderBy(i => i.ElevatorName).ThenBy(i => i.LocationName).ToList();
            var temp = new List<GrainSaleSettlementItemViewModel>();
            foreach (var commitmentItem in commitmentItems)
            {
                if (commitmentItem is null) { continue; }
                // In the Item step this checks the snapshot; in Select it checks the live grid
                // selection.
                if (SelectedGrainSaleSettlementItems?.FirstOrDefault(item => item.CommitmentId == commitmentItem.Id) is not null)
                {
                    GrainSaleSettlementItemViewModel c = new GrainSaleSettlementItemViewModel(commitmentItem);
                    temp.Add(c);
                }
            }

            SelectedGrainSaleSettlementItems = temp;

            // Builds read arguments by hand so the Item grid receives the new list directly, and
            // then rebinds.
            var args = new GridReadEventArgs();
            args.Data = SelectedGrainSaleSettlementItems;
            args.Total = SelectedGrainSaleSettlementItems.Count;
            GrainSaleSettlementListGridStep2?.OnReadItems(args);

            if (GrainSaleSettlementListGridStep2 is not null)
            {
                await GrainSaleSettlementListGridStep2.RebindAsync();
            }
            GrainSaleSettlementListGridStep2.SelectedItems = SelectedGrainSaleSettlementItems;
            RefreshNetDeposit();

            StateHasChanged?.Invoke();
        }

        /// <summary>
        /// Serves the Item grid from the snapshot, or from the grid selection if it is read while
        /// still in Select.
        /// </summary>
        public async Task ReadStep2Items(GridReadEventArgs args)
        {
            args.Data = SelectedGrainSaleSettlementItems;

            args.Total = SelectedGrainSaleSettlementItems.Count;
            await Task.CompletedTask;
        }

        /// <summary>
        /// Order matters: the current user is needed for the default department. Reset runs before
        /// departments load. Setting DepartmentId then clears security and account. Mode is set
        /// before RefreshContext reads it.
        /// </summary>
        public async Task InitializeAsync(ModalMode mode = ModalMode.Add)
        {
            _currentUser = await _usersService.GetCurrentUser();
            // Reset is async void, so its final scroll may still be running when the rest of this
            // method continues.
            Reset();
            var banks = await _orgService.GetBanksAsync();
            // Keeps the existing empty list if the service returns null.
            Departments = banks ?? Departments;

            DepartmentId = _currentUser!.Department.Id;
            SetDefaults();
            SecurityId = null;
            Mode = mode;
            RefreshContext();
            StateHasChanged.Invoke();
        }

        public string TotalGrossSale { get; set; }
        public void CalculateTotalGrossSale()
        {
            // Each gross sale is rounded to cents, away from zero, before summing. For example,
            // 10.125 and 5.005 become 10.13 + 5.01 = 15.14, where rounding the raw sum 15.130
            // would give 15.13. "C2" uses the current culture's currency format.
            TotalGrossSale = SelectedGrainSaleSettlementItems.Sum(item => Math.Round(item.GrossSale, 2, MidpointRounding.AwayFromZero)).ToString("C2");

            StateHasChanged?.Invoke();
        }
        public void SetDefaults()
        {
            EffectiveDate = CurrentProcessingDate;
            TransactionStatusId = (int)LookupCode.TransactionStatus_OutstandingEntry;
        }
        /// <summary>
        /// AutoMapper maps the view model itself. EffectiveDate is converted to UTC, and PostDate
        /// is set only for posted transactions. Success means the service returned a non-null
        /// result. A mode other than Add or Edit returns false.
        /// </summary>
        public override async Task<bool> SaveAsync()
        {
            var transaction = _mapper.Map<SettlementTransactionDto>(this);
            transaction.EffectiveDate = EffectiveDate.ToUtcDate();
            transaction.PostDate = IsPosted ? CurrentProcessingDate : null;

            var success = false;

            if (Mode == ModalMode.Add)
            {
                success = await PostTransactionService.CreateGrainSaleSettlementTransactionAsync(transaction) != null;
            }
            else if (Mode == ModalMode.Edit)
            {
                // Edit requires TransactionSequenceNumber, which UpdateFrom sets. If it is null,
                // .Value throws InvalidOperationException.
                transaction.Sequence = TransactionSequenceNumber!.Value;
                success = await PostTransactionService.UpdateGrainSaleSettlementTransactionAsync(transaction) != null;
            }

            if (success)
            {
                // Other listeners are notified only after a successful save.
                TransactionsMediator.NotifyStateChanged();
            }

            return success;
        }
        /// <summary>
        /// Returns to Select and zeros every fee, description and the check amount. Each fee setter
        /// recomputes NetDeposit along the way, so NetDeposit is zeroed explicitly afterwards.
        /// Clearing _editItems makes the next grid read fetch commitments again.
        /// </summary>
        public override async void Reset()
        {
            SetDefaults();
            EffectiveDate = CurrentProcessingDate;
            Step = GrainSaleSettlementTransactionStep.Select;

            CheckOff = 0;
            CheckOffDescription = null;
            Storage = 0;
            StorageDescription = null;
            Shelling = 0;
            ShellingDescription = null;
            Marketing = 0;
            MarketingDescription = null;
            Drying = 0;
            DryingDescription = null;
            Trucking = 0;
            TruckingDescription = null;
            InFund = 0;
            InFundDescription = null;
            NetDeposit = 0;
            CheckAmount = 0;
            SuppressFee = false;

            CalculateTotalGrossSale();
            _editItems = new List<GrainSaleSettlementItemViewModel>();
            _selectedGrainSaleSettlementItems = new List<GrainSaleSettlementItemViewModel>();

            await this.JSHelper.ScrollToElement(_scrollToElement);
        }

        /// <summary>
        /// Writes backing fields directly so the cascading setters do not wipe security, account
        /// and farm, and the fee setters do not recompute anything. Only DepartmentId goes through
        /// its setter. Because it runs first, the security and account it clears are then
        /// overwritten by the next lines.
        /// </summary>
        public void UpdateFrom(SettlementTransactionDto transaction, ModalMode mode, int sequenceNumber)
        {
            Mode = mode;

            _effectiveDate = transaction.EffectiveDate;
            DepartmentId = transaction.DepartmentId;
            _securityId = transaction.SecurityId;
            _accountId = transaction.AccountId;
            _farmId = transaction.FarmId;
            FarmName = transaction.FarmName;

            _checkOff = transaction.CheckOff;
            _postDate = transaction.PostDate;

            _transactionStatusId = transaction.TransactionStatusId;
            // Stored descriptions, and each line's descriptions below, pass through
            // GetDescriptionWithoutGLName before they are shown.
            _checkOffDescription = transaction.CheckOffDescription.GetDescriptionWithoutGLName();
            _storage = transaction.Storage;
            _storageDescription = transaction.StorageDescription.GetDescriptionWithoutGLName();
            _shelling = transaction.Shelling;
            _shellingDescription = transaction.ShellingDescription.GetDescriptionWithoutGLName();
            _marketing = transaction.Marketing;
            _marketingDescription = transaction.MarketingDescription.GetDescriptionWithoutGLName();
            _drying = transaction.Drying;
            _dryingDescription = transaction.DryingDescription.GetDescriptionWithoutGLName();
            _trucking = transaction.Trucking;
            _truckingDescription = transaction.TruckingDescription.GetDescriptionWithoutGLName();
            _inFund = transaction.InFund;
            _inFundDescription = transaction.InFundDescription.GetDescriptionWithoutGLName();
            _checkAmount = transaction.CheckAmount;
            _suppressFee = transaction.SuppressFee;

            TransactionSequenceNumber = sequenceNumber;

            // A non-empty result makes ReadItems display these lines and select them all, instead
            // of querying commitments.
            _editItems = _mapper.Map<IList<GrainSaleSettlementItemViewModel>>(transaction.Settlements);
            foreach (var item in _editItems)
            {
                item.DiscountDescription = item.DiscountDescription.GetDescriptionWithoutGLName();
                item.PremiumDescription = item.PremiumDescription.GetDescriptionWithoutGLName();
                item.GrossSaleDescription = item.GrossSaleDescription.GetDescriptionWithoutGLName();
            }

            // Not awaited. When the grid exists, it triggers ReadItems with the loaded lines.
            GrainSaleSettlementListGrid?.RebindAsync();
        }

        public override async Task OnAccountChangedAsync()
        {
            var cashBalance = await _accountService.GetAccountCashBalance(AccountId);

            // Uses en-US regardless of browser culture, so 1234.5 becomes "1,234.50".
            AccountBalance = cashBalance.ToString("N2", new CultureInfo("en-US"));
            // Clearing the farm, when one was set, rebinds the grid with no farm, so it shows no
            // commitments.
            FarmId = null;

            ResetSelectedCommits();
        }

        /// <summary>
        /// Only refreshes the balance text and leaves the farm and the selection untouched.
        /// </summary>
        public override async Task Refresh()
        {
            var cashBalance = await _accountService.GetAccountCashBalance(AccountId);

            AccountBalance = cashBalance.ToString("N2", new CultureInfo("en-US"));
        }

        /// <summary>
        /// Takes the snapshot from the grid before validating. Nothing happens on an empty
        /// selection. Form errors and grid errors both keep the user in Select, and grid errors are
        /// shown through the error handler.
        /// </summary>
        public async Task Settle()
        {
            _selectedGrainSaleSettlementItems = GrainSaleSettlementListGrid.SelectedItems.ToList();

            if (!_selectedGrainSaleSettlementItems.Any()) { return; }

            if (EditContext!.Validate())
            {
                var errors = ValidateGridData();
                if (errors.Any())
                {
                    _errorHandler.ShowErrorMessages(errors);
                    return;
                }
                // After this, SelectedGrainSaleSettlementItems returns the snapshot, so
                // RefreshNetDeposit must run after the step change to use it.
                Step = GrainSaleSettlementTransactionStep.Item;

                RefreshNetDeposit();
            }

            await Task.CompletedTask;
        }

        /// <summary>
        /// Back in Select, the selection property reads the grid again. The snapshot is kept so
        /// RestoreGridSelectedItems can reapply its edits on the next read.
        /// </summary>
        public void GoBack()
        {
            NetDeposit = 0;
            Step = GrainSaleSettlementTransactionStep.Select;
        }

        /// <summary>
        /// Editing cascades: security needs a department, account needs a security, and farm needs
        /// an account. A null id compares false, which disables the field.
        /// </summary>
        public bool IsSecurityEditable => IsEditableProperty(nameof(SecurityId)) && DepartmentId > 0;

        public bool IsAccountEditable => IsEditableProperty(nameof(AccountId)) && SecurityId > 0;

        public bool IsFarmEditable => IsEditableProperty(nameof(FarmId)) && AccountId > 0;

        /// <summary>
        /// True only when the grid exists and has at least one selected row.
        /// </summary>
        public bool HasSelectedItems => GrainSaleSettlementListGrid?.SelectedItems.Any() == true;

        public void OnSelectedItemsChangedAction(IEnumerable<GrainSaleSettlementItemViewModel> a)
        {
            // we cannot bind up settlements selection to more than one property so we have to
            // manually call OnPropertyChanged to indicate when the selection is set or not
            // for enabling/disabling the next step button

            OnPropertyChanged(nameof(HasSelectedItems));
        }

        /// <summary>
        /// CallerMemberName fills in the caller's name when no property name is passed.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// In Add mode everything is editable. In Edit mode nothing is editable for a transaction
        /// posted in the last fiscal year. Amounts and the date stay editable until the date roll,
        /// descriptions are always editable, and everything else, such as department, security,
        /// account and farm, is locked. Any other mode returns false.
        /// </summary>
        public override bool IsEditableProperty(string propertyName)
        {
            if (Mode == ModalMode.Edit)
            {
                if (IsPostedLastFiscalYear())
                {
                    return false;
                }

                switch (propertyName)
                {
                    case nameof(EffectiveDate):
                    case nameof(CheckOff):
                    case nameof(Storage):
                    case nameof(Shelling):
                    case nameof(Marketing):
                    case nameof(Drying):
                    case nameof(Trucking):
                    case nameof(InFund):
                    case nameof(CheckAmount):
                    case nameof(SuppressFee):
                    case nameof(GrainSaleSettlementItemViewModel.Discount):
                    case nameof(GrainSaleSettlementItemViewModel.Premium):
                        return !IsAfterDateRoll();
                }

                switch (propertyName)
                {
                    case nameof(CheckOffDescription):
                    case nameof(StorageDescription):
                    case nameof(ShellingDescription):
                    case nameof(MarketingDescription):
                    case nameof(DryingDescription):
                    case nameof(TruckingDescription):
                    case nameof(InFundDescription):
                    case nameof(GrainSaleSettlementItemViewModel.DiscountDescription):
                    case nameof(GrainSaleSettlementItemViewModel.PremiumDescription):
                    case nameof(GrainSaleSettlementItemViewModel.GrossSaleDescription):
                        return true;
                }

                return false;
            }

            return Mode == ModalMode.Add;
        }

        /// <summary>
        /// The null-forgiving operators only silence warnings, so a null item stores null in both
        /// FarmName and SelectedFarm.
        /// </summary>
        public void FarmAutocompleteItemChanged(AutocompleteItemDto autocompleteDto)
        {
            FarmName = autocompleteDto?.FarmName!;
            SelectedFarm = autocompleteDto!;
        }

        /// <summary>
        /// Re-renders on every notification. Only a selection change also updates CanSettle and the
        /// gross total.
        /// </summary>
        private void PropertyChangedHandler(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(this.HasSelectedItems))
            {
                CanSettle = this.HasSelectedItems;
                CalculateTotalGrossSale();
            }
            StateHasChanged?.Invoke();
        }

        /// <summary>
        /// Collects every failing rule instead of stopping at the first. For example, two elevators
        /// plus one negative gross gives two messages. An empty selection forms zero groups and
        /// passes.
        /// </summary>
        private ICollection<string> ValidateGridData()
        {
            var errors = new List<string>();

            if (SelectedGrainSaleSettlementItems.GroupBy(i => i.Elevator).Count() > 1)
            {
                errors.Add("Elevator should be the same for all selected items");
            }

            if (SelectedGrainSaleSettlementItems.Any(i => i.GrossSale < 0m))
            {
                errors.Add("Gross Sale should not be negative");
            }

            if (SelectedGrainSaleSettlementItems.Any(i => string.IsNullOrEmpty(i.Location)))
            {
                errors.Add("Sale Settlement cannot be completed until a valid location is selected");
            }

            return errors;
        }

        /// <summary>
        /// Re-renders the hosting add view so it picks up step changes.
        /// </summary>
        private void ParentStateHasChanged()
        {
            PostTransactionAddViewModel.StateHasChanged.Invoke();
        }

        private async Task RebindFarmsDataGridAsync()
        {
            if (this.GrainSaleSettlementListGrid is not null)
            {
                await this.GrainSaleSettlementListGrid.RebindAsync();
            }
        }

        /// <summary>
        /// Sum of the cent-rounded gross sales minus all seven fees. For example, gross sales of
        /// 1000.005 and 500.00 give 1500.01, and subtracting a 3.00 check-off and 45.50 trucking
        /// gives 1451.51. The result is not clamped and can go negative.
        /// </summary>
        private void RefreshNetDeposit()
        {
            NetDeposit = SelectedGrainSaleSettlementItems.Sum(i=>Math.Round(i.GrossSale,2,MidpointRounding.AwayFromZero)) - CheckOff - Storage - Shelling - Marketing - Drying - Trucking - InFund;
        }

        /// <summary>
        /// Copies the user's discount, premium and descriptions from the snapshot onto the freshly
        /// loaded rows with the same CommitmentId. Commitments that are no longer returned drop
        /// out. When the snapshot is empty, the grid's selection is left as it is.
        /// </summary>
        private void RestoreGridSelectedItems()
        {
            if (!_selectedGrainSaleSettlementItems.Any()) { return; }

            List<GrainSaleSettlementItemViewModel> temp = new();
            foreach (GrainSaleSettlementItemViewModel selectedItem in _selectedGrainSaleSettlementItems)
            {
                var c = GrainSaleSettlementItems.FirstOrDefault(i => i.CommitmentId == selectedItem.CommitmentId);
                if (c is not null)
                {
                    c.Discount = selectedItem.Discount;
                    c.DiscountDescription = selectedItem.DiscountDescription;
                    c.Premium = selectedItem.Premium;
                    c.PremiumDescription = selectedItem.PremiumDescription;
                    c.GrossSaleDescription = selectedItem.GrossSaleDescription;
                    temp.Add(c);
                }
            }
            GrainSaleSettlementListGrid!.SelectedItems = temp;
        }
    }
}
