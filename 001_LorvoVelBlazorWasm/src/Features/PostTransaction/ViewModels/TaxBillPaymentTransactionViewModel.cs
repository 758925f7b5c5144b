/*
 * Backs a tax-bill payment transaction form. It holds the filter values (department, county, tax
 * year, officer, bill status), supplies a grid of tax bills through ReadItems, tracks which bills
 * are selected, and turns that selection into a TaxBillTransactionDto to create or update. The
 * department, county, officer and status setters rebind the grid when their value changes, and a
 * rebind runs ReadItems again, which builds a search request with AppendGlobalFilters and queries
 * TaxBillService. InitializeAsync has to run first, because Reset reads _currentUser.Department.
 * UpdateFrom loads an existing transaction: View mode then shows its stored bills, and Edit mode
 * preselects the bills carrying its sequence number on the next read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Features.Components.TaxBillComponent.ViewModels;
using LorvoVel.BlazorWasm.Features.Transactions.ViewModels;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.BlazorWasm.ValueObjects;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.TransactionDtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Extensions;
using LorvoVel.Shared.Queries;
using LorvoVel.Shared.Transactions;
using LorvoVel.Shared.Utilities;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels
{
    public class TaxBillPaymentTransactionViewModel : TransactionAddViewModelBase
    {
        #region fields

        private readonly NamedPartyService _namedPartyService;
        private readonly LookupService _lookupService;
        private readonly UsersService _usersService;
        private readonly OrgService _orgService;
        private readonly TaxBillService _taxBillService;

        private int? _countyPartyId;
        private int? _departmentId;
        private int? _officerId;
        private int? _taxBillStatus;
        /// <summary>
        /// Set by UpdateFrom in Edit mode and cleared by the first ReadItems that reaches the
        /// search, so the bills already in this transaction are preselected exactly once.
        /// </summary>
        private bool _editModeSelectedItemsInitialization;

        private UserOutDto _currentUser;
        private const string _scrollToElement = "county";
        /// <summary>
        /// Fallback tooltip text, used when no county is chosen, the county has no address, or the
        /// lookup throws.
        /// </summary>
        private const string _emptyCountyToolTip = "County";

        public bool BulkPost { get; set; } = true;
        public bool OneTransactionPerFarm { get; set; } = true;

        /// <summary>
        /// Names of properties that IsEditableProperty locks in Edit mode, whatever the base class
        /// would allow.
        /// </summary>
        private readonly HashSet<string> _nonEditableProperties = new HashSet<string>()
        {
            nameof(DepartmentId),
            nameof(CountyPartyId),
            nameof(TaxYear),
            nameof(EffectiveDate),
            nameof(DueDate)
        };
        #endregion

        #region construction
        public TaxBillPaymentTransactionViewModel(
            IPostTransactionAddViewModel postTransactionAddViewModel,
            TransactionsService postTransactionService,
            TransactionsMediator transactionsMediator,
            NamedPartyService namedPartyService,
            LookupService lookupService,
            UsersService usersService,
            OrgService orgService,
            TaxBillService taxBillService,
            JSHelper JSHelper,
            ILoaderAccessor loaderAccessor)
            : base(postTransactionAddViewModel,
                postTransactionService,
                transactionsMediator,
                JSHelper,
                loaderAccessor)
        {
            _namedPartyService = namedPartyService;
            _lookupService = lookupService;
            _usersService = usersService;
            _orgService = orgService;
            _taxBillService = taxBillService;

            // Start with empty collections so grid and dropdown bindings see no nulls before
            // InitializeAsync fills them.
            Departments = new List<BankDto>();
            Officers = new List<UserOutDto>();
            TaxBills = new List<TaxBillGridItemViewModel>();
        }
        #endregion

        #region properties
        public bool AddMode => Mode == ModalMode.Add;
        public override int OperationTypeId => 5;

        public int? DepartmentId
        {
            get => _departmentId;

            set
            {
                // Rebind only on a real change, so assigning the same value does not trigger
                // another search; Grid stays null until the grid reference is assigned.
                if (_departmentId != value)
                {
                    _departmentId = value;

                    Grid?.Rebind();
                }
            }
        }

        public int? CountyPartyId
        {
            get => _countyPartyId;

            set
            {
                if (_countyPartyId != value)
                {
                    _countyPartyId = value;

                    Grid?.Rebind();
                    // The tooltip lookup is not awaited, so the setter returns at once.
                    // CreateCountyToolTip checks _countyPartyId again later, so a reply for a
                    // county that was replaced in the meantime is dropped.
                    CreateCountyToolTip(value);
                }
            }
        }

        public string CountyToolTip { get; set; }
        /// <summary>
        /// TaxYear and DueDate are plain properties: changing them starts no search, so they take
        /// effect only at the next Rebind.
        /// </summary>
        public short? TaxYear { get; set; }
        public DateTime? DueDate { get; set; }

        public int? OfficerId
        {
            get => _officerId;

            set
            {
                if (_officerId != value)
                {
                    _officerId = value;

                    Grid?.Rebind();
                }
            }
        }

        public int? TaxBillStatus
        {
            get => _taxBillStatus;

            set
            {
                if (_taxBillStatus != value)
                {
                    _taxBillStatus = value;

                    Grid?.Rebind();
                }
            }
        }

        public decimal TotalDue { get; set; }
        /// <summary>
        /// Recomputed in ReadItems: true when an officer or status filter is set.
        /// </summary>
        public bool HasActiveFilters { get; set; }

        /// <summary>
        /// Used for dropdown lists
        /// </summary>
        public IEnumerable<BankDto> Departments { get; set; }

        /// <summary>
        /// Used for dropdown lists
        /// </summary>
        public IEnumerable<UserOutDto> Officers { get; set; }

        /// <summary>
        /// Stores tax bill statuses for dropdown lists
        /// </summary>
        public IEnumerable<LookupDto> TaxBillStatuses { get; set; }

        /// <summary>
        /// Stores tax bill ids for posting
        /// </summary>
        public IEnumerable<int> TaxBillsToPay { get; set; }

        /// <summary>
        /// Grid data source
        /// </summary>
        public IEnumerable<TaxBillGridItemViewModel> TaxBills { get; set; }

        /// <summary>
        /// Grid reference
        /// </summary>
        public NorroLin<TaxBillGridItemViewModel> Grid { get; set; }

        #endregion

        #region public methods

        /// <summary>
        /// Stores the user before calling Reset, because Reset reads _currentUser.Department. Only
        /// posting codes flagged as tax-bill codes are offered, and officers are loaded with the
        /// "Manager" role.
        /// </summary>
        public async Task InitializeAsync(UserOutDto currentUser, ModalMode mode = ModalMode.Add)
        {
            _currentUser = currentUser;
            Mode = mode;
            Reset();

            var lookups = await _lookupService.GetLookupsAsync();

            TaxBillStatuses = lookups.TaxBillStatuses;
            PostingCodes = lookups.PostingCodes.Where(code => code.IsTaxBillTransactionCode);

            var banksResult = await _orgService.GetBanksAsync();
            // A null bank result keeps the current list (empty at construction), so the dropdown
            // never binds to null.
            Departments = banksResult ?? Departments;

            var officersResult = await _usersService.GetUsersAsync(userRole: "Manager");
            Officers = officersResult;

            DepartmentId = _currentUser.Department.Id;

            StateHasChanged();
        }

        /// <summary>
        /// A missing TaxYear becomes Year 0; a TaxYear of 2023 gives Year 2023, with EffectiveDate
        /// as MonthYear.
        /// </summary>
        protected override PostingCodeDescriptionValues GetPostingCodeValues()
        {
            return new PostingCodeDescriptionValues { Year = (int)TaxYear.GetValueOrDefault(), MonthYear = EffectiveDate };
        }

        public async Task ReadItems(GridReadEventArgs args)
        {
            // View mode makes no server call: it shows the TaxBills loaded by UpdateFrom, and
            // TotalDue is the sum of every one of them.
            if (Mode == ModalMode.View)
            {
                args.Data = TaxBills;
                args.Total = TaxBills.Count();
                TotalDue = TaxBills.Sum(x => x.AmountDue);

                return;
            }

            // Each read clears the selection and the total, so any filter change that rebinds
            // drops the bills chosen before it.
            TotalDue = decimal.Zero;
            Grid.SelectedItems = new List<TaxBillGridItemViewModel>();

            // On initialization
            if (!CountyPartyId.HasValue || !TaxYear.HasValue)
            {
                args.Data = new List<TaxBillGridItemViewModel>();
                args.Total = 0;

                StateHasChanged();
                return;
            }

            var request = args.Request.ToSearchRequest();
            AppendGlobalFilters(request);

            HasActiveFilters = OfficerId.HasValue || TaxBillStatus.HasValue;

            var result = await _taxBillService.SearchAsync(request);

            // The due-date match runs here on the returned page, not in the server request; only
            // the date part is compared, so a bill due late in the day still matches. A null
            // DueDate keeps every item.
            var taxBills = result.Items
                .Where(x => DueDate == null || x.DateDue.Date == DueDate?.Date)
                .Select(dto => new TaxBillGridItemViewModel(dto))
                .ToList();

            args.Data = taxBills;
            // Total is the server's count, taken before the due-date match above.
            args.Total = result.TotalItemCount;

            if (_editModeSelectedItemsInitialization)
            {
                // Pick all tax bills in given sequence
                Grid.SelectedItems = taxBills
                    .Where(i => i.Dto.TransactionSequenceNumber == TransactionSequenceNumber)
                    .ToList();

                TotalDue = Grid.SelectedItems.Sum(x => x.AmountDue);

                _editModeSelectedItemsInitialization = false;
            }

            StateHasChanged();
        }

        /// <summary>
        /// Takes the bill ids from the grid's current selection. PostDate is set only when the
        /// transaction is posted. Add mode creates and Edit mode updates with the sequence number;
        /// in View mode neither runs and the result is false. Success means the service returned
        /// non-null, and only then is the mediator told that state changed.
        /// </summary>
        public override async Task<bool> SaveAsync()
        {
            TaxBillsToPay = Grid.SelectedItems.Select(x => x.Id);

            var transactionDto = new TaxBillTransactionDto()
            {
                EffectiveDate = EffectiveDate.Date.ToUtcDate(),
                PostDate = IsPosted ? CurrentProcessingDate : null,
                OneTransactionPerFarm = OneTransactionPerFarm,
                TaxBillIds = TaxBillsToPay.ToList(),
                TransactionStatusId = TransactionStatusId,
                Description = Description,
                PostingCodeId = PostingCodeId,
                BulkPost = BulkPost,
                DepartmentId = DepartmentId.GetValueOrDefault(),
            };

            var isSuccess = false;
            if (Mode == ModalMode.Add)
            {
                isSuccess = (await PostTransactionService.CreateTaxBillPaymentTransactionAsync(transactionDto)) != null;
            }
            else if (Mode == ModalMode.Edit)
            {
                // Relies on UpdateFrom having set TransactionSequenceNumber; .Value throws
                // InvalidOperationException when it is null.
                transactionDto.Sequence = TransactionSequenceNumber.Value;

                isSuccess = (await PostTransactionService.UpdateTaxBillPaymentTransactionAsync(transactionDto)) != null;
            }

            if (isSuccess)
            {
                TransactionsMediator.NotifyStateChanged();
            }

            return isSuccess;
        }

        /// <summary>
        /// Declared async void, so callers go on before the scroll finishes. TaxYear and
        /// EffectiveDate are cleared first and then set to the current processing date's year and
        /// the date itself. Clearing CountyPartyId rebinds the grid, and ReadItems then returns an
        /// empty grid until a county is chosen again.
        /// </summary>
        public override async void Reset()
        {
            DepartmentId = _currentUser.Department.Id;
            CountyPartyId = null;
            TaxYear = null;
            EffectiveDate = default;
            DueDate = null;
            _postingCodeId = null;
            Description = null;
            BulkPost = true;
            OneTransactionPerFarm = true;
            TotalDue = decimal.Zero;

            TaxYear = (short?)CurrentProcessingDate.Year;
            EffectiveDate = CurrentProcessingDate;

            OfficerId = null;
            TaxBillStatus = null;

            CountyToolTip = _emptyCountyToolTip;
            TaxBills = new List<TaxBillGridItemViewModel>();

            Grid?.Rebind();

            await JSHelper.ScrollToElement(_scrollToElement);
        }

        /// <summary>
        /// The setters rebind only when a value changes; this explicit Rebind forces a fresh read
        /// even when both filters were already null.
        /// </summary>
        public void ClearAllFilters()
        {
            OfficerId = null;
            TaxBillStatus = null;

            Grid?.Rebind();
        }

        /// <summary>
        /// Greys out rows with the "k-disabled" class, and only while TaxBills is editable. In Add
        /// mode any bill that already has a sequence number is disabled. In Edit mode, for a
        /// transaction with sequence 12, a bill with 12 or with none stays enabled and a bill with
        /// 7 is disabled.
        /// </summary>
        public void OnTaxBillRowRenderHandler(GridRowRenderEventArgs args)
        {
            if (!(args.Item is TaxBillGridItemViewModel taxBillItem))
            {
                return;
            }

            var shouldDisableItem = false;
            if (IsEditableProperty(nameof(TaxBills)))
            {
                if (Mode == ModalMode.Add)
                {
                    // Disable all selected items
                    shouldDisableItem = taxBillItem.Dto.TransactionSequenceNumber != null;
                }
                else if (Mode == ModalMode.Edit)
                {
                    // Disable all items, except ones selected and preselected in this transaction
                    shouldDisableItem = taxBillItem.Dto.TransactionSequenceNumber != null &&
                        taxBillItem.Dto.TransactionSequenceNumber != TransactionSequenceNumber;
                }
            }

            if (shouldDisableItem)
            {
                args.Class = "k-disabled";
            }
        }

        /// <summary>
        /// Filters the incoming selection. A DatePaid of "-" marks an unpaid row, which can be
        /// chosen when it has no sequence number or, in Edit mode, when it carries this
        /// transaction's number. Paid rows can be chosen only in Edit mode and only when they
        /// belong to this transaction. The Where is lazy, so it runs again each time the selection
        /// and the total enumerate it.
        /// </summary>
        public void OnSelectedItemsChangedAction(IEnumerable<TaxBillGridItemViewModel> items)
        {
            // Guard against selecting disabled rows (for example from another transactions)
            items = items.Where(x =>
            {
                if (x.DatePaid == "-")
                {
                    return x.Dto.TransactionSequenceNumber == null ||
                        (Mode == ModalMode.Edit && x.Dto.TransactionSequenceNumber == TransactionSequenceNumber);
                }

                // Paid rows can be selected only in edit mode when they belong to this transaction
                if (Mode == ModalMode.Edit)
                {
                    return x.Dto.TransactionSequenceNumber == TransactionSequenceNumber;
                }

                return false;
            });

            Grid.SelectedItems = items;
            TotalDue = items.Sum(x => x.AmountDue);

            StateHasChanged();
        }

        /// <summary>
        /// Deletes through the service only; the grid is not rebound here.
        /// </summary>
        public async Task OnTaxBillDelete(int id)
        {
            await _taxBillService.DeleteAsync(id);
        }

        /// <summary>
        /// Copies an existing transaction into the form. The DepartmentId and CountyPartyId setters
        /// rebind the grid and reload the tooltip. The description goes through
        /// TransactionDescriptionHelper before display, and a null ReversalFlagId becomes 0.
        /// </summary>
        public void UpdateFrom(TaxBillTransactionDetailsDto transactionDetails, ModalMode mode, int sequenceNumber)
        {
            Mode = mode;

            AccountId = transactionDetails.AccountId;
            DepartmentId = transactionDetails.DepartmentId;
            CountyPartyId = transactionDetails.CountyId;
            TaxYear = transactionDetails.TaxYear;
            EffectiveDate = transactionDetails.EffectiveDate;
            TaxBills = transactionDetails.TaxBills.Select(x => new TaxBillGridItemViewModel(x));
            TransactionStatusId = transactionDetails.TransactionStatusId;
            TransactionSequenceNumber = sequenceNumber;
            Description = TransactionDescriptionHelper.GetDescriptionWithoutGLName(transactionDetails.Description);
            _postingCodeId = transactionDetails.PostingCodeId;
            BulkPost = transactionDetails.BulkPost;
            OneTransactionPerFarm = transactionDetails.OneTransactionPerFarm;
            ReversalFlagId = transactionDetails.ReversalFlagId ?? 0;
            PostDate = transactionDetails.PostDate;

            if (Mode == ModalMode.Edit)
            {
                // Defers preselection to the next ReadItems, because the matching bills come from
                // the server search and are not yet in the grid.
                _editModeSelectedItemsInitialization = true;
            }

            SetCheckStatus(transactionDetails);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Throws for a null request; when request.Filters is null the ?. calls add nothing. A
        /// DepartmentId of 0 is treated like no department and adds no filter.
        /// </summary>
        private void AppendGlobalFilters(SearchRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (TaxYear.HasValue)
            {
                request.Filters?.Add(new QueryFilter(nameof(TaxYear), "eq", TaxYear));
            }

            if (DepartmentId.HasValue && DepartmentId != default(int))
            {
                request.Filters?.Add(new QueryFilter(nameof(DepartmentId), "eq", DepartmentId));
            }

            if (CountyPartyId.HasValue)
            {
                request.Filters?.Add(new QueryFilter("TaxableAcreage.CountyPartyId", "eq", CountyPartyId));
            }

            if (OfficerId.HasValue)
            {
                request.Filters?.Add(new QueryFilter("TaxableAcreage.Farm.Account.AccountOfficer.Id", "eq", OfficerId));
            }

            if (TaxBillStatus.HasValue)
            {
                request.Filters?.Add(new QueryFilter("TaxBillStatusId", "eq", TaxBillStatus));
            }

            // The farm-status filter with value 1 is added only when the grid's own request has no
            // filter on that field, so a status the user picked is kept.
            var hasStatusFilter = request.Filters?.Any(x => x.Field == "TaxableAcreage.Farm.Status.Id") == true;
            if (!hasStatusFilter)
            {
                // Do not display farms with "Closed" status
                request.Filters?.Add(new QueryFilter("TaxableAcreage.Farm.Status.Id", "eq", 1));
            }
        }

        /// <summary>
        /// In Edit mode, a transaction posted in the last fiscal year makes every property
        /// read-only; otherwise only the names in _nonEditableProperties are locked. All other
        /// cases go to the base class.
        /// </summary>
        public override bool IsEditableProperty(string propertyName)
        {
            if (Mode == ModalMode.Edit &&
                (IsPostedLastFiscalYear() || _nonEditableProperties.Contains(propertyName)))
            {
                return false;
            }

            return base.IsEditableProperty(propertyName);
        }

        /// <summary>
        /// A null county sets the fallback text and returns without StateHasChanged. After the
        /// await, a county id that no longer matches _countyPartyId means the reply is stale, so it
        /// is dropped without touching the tooltip. An empty formatted address, or an exception for
        /// the current county, also falls back to the default text.
        /// </summary>
        private async Task CreateCountyToolTip(int? countyId)
        {
            if (countyId is null)
            {
                CountyToolTip = _emptyCountyToolTip;

                return;
            }

            try
            {
                var countyParty = await _namedPartyService.GetAsync(countyId.Value);
                if (_countyPartyId != countyId)
                {
                    return;
                }

                var address = new Address(countyParty?.Address).ToString();

                CountyToolTip = string.IsNullOrEmpty(address) ? _emptyCountyToolTip : address;
            }
            catch (Exception)
            {
                if (_countyPartyId == countyId)
                {
                    CountyToolTip = _emptyCountyToolTip;
                }
            }

            StateHasChanged();
        }
        #endregion
    }
}
